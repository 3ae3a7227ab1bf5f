// Stand-in for the Unity engine: renderers (material instancing, world bounds from the mesh and the transform; nothing is drawn) (not Unity's code).
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material shared;
		bool owned;

		public bool enabled { get; set; } = true;

		public Material sharedMaterial { get { return shared; } set { shared = value; owned = false; } }

		// The first read copies the shared material into the renderer's own instance.
		public Material material
		{
			get
			{
				if (shared != null && !owned)
				{
					shared = new Material(shared) { name = shared.name + " (Instance)" };
					owned = true;
				}
				return shared;
			}
			set { shared = value; owned = true; }
		}

		internal virtual Mesh BoundsMesh { get { MeshFilter mf = GetComponent<MeshFilter>(); return mf != null ? mf.sharedMesh : null; } }

		// a renderer without a mesh is a point at its position
		public Bounds bounds
		{
			get
			{
				Mesh mesh = BoundsMesh;
				return (mesh != null ? mesh.bounds : new Bounds()).Transformed(transform.localToWorldMatrix);
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
		public Transform[] bones { get; set; } = new Transform[0];
		internal override Mesh BoundsMesh { get { return sharedMesh; } }
	}

	public class ParticleSystemRenderer : Renderer
	{
		public Mesh mesh { get; set; }
	}
}
