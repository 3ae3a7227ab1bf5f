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

		public Bounds bounds
		{
			get
			{
				Mesh mesh = BoundsMesh;
				Matrix4x4 m = transform.localToWorldMatrix;
				if (mesh == null) return new Bounds(m.MultiplyPoint3x4(Vector3.zero), Vector3.zero);
				Bounds local = mesh.bounds;
				Vector3 min = local.min, max = local.max;
				Bounds world = new Bounds(m.MultiplyPoint3x4(min), Vector3.zero);
				for (int i = 1; i < 8; i++)
					world.Encapsulate(m.MultiplyPoint3x4(new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z)));
				return world;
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
