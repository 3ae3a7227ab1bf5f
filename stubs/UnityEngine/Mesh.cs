// Stand-in for the Unity engine: Mesh, MeshFilter and BoneWeight as plain data (not Unity's code).
namespace UnityEngine
{
	public struct BoneWeight
	{
		public int boneIndex0, boneIndex1, boneIndex2, boneIndex3;
		public float weight0, weight1, weight2, weight3;
	}

	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];

		public Mesh() { }

		internal Mesh(Mesh source)
		{
			name = source.name;
			m_Vertices = (Vector3[])source.m_Vertices.Clone();
			uv = (Vector2[])source.uv.Clone();
			triangles = (int[])source.triangles.Clone();
			colors = (Color[])source.colors.Clone();
			bindposes = (Matrix4x4[])source.bindposes.Clone();
			boneWeights = (BoneWeight[])source.boneWeights.Clone();
			bounds = source.bounds;
		}

		// setting the vertices recalculates the bounds, as Unity does
		public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])value.Clone(); RecalculateBounds(); } }
		/// <summary>
		/// These array properties hand back and keep the very array given, and setting triangles
		/// leaves bounds unchanged; Unity copies on each get and set, and recalculates bounds when
		/// triangles are assigned.
		/// </summary>
		public Vector2[] uv { get; set; } = new Vector2[0];
		public int[] triangles { get; set; } = new int[0];
		public Color[] colors { get; set; } = new Color[0];
		public Matrix4x4[] bindposes { get; set; } = new Matrix4x4[0];
		public BoneWeight[] boneWeights { get; set; } = new BoneWeight[0];
		public Bounds bounds { get; set; }

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
			Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
			for (int i = 1; i < m_Vertices.Length; i++) b.Encapsulate(m_Vertices[i]);
			bounds = b;
		}
	}

	public sealed class MeshFilter : Component
	{
		Mesh shared;
		bool owned;

		public Mesh sharedMesh { get { return shared; } set { shared = value; owned = false; } }

		// The first read copies the shared mesh into the filter's own instance.
		public Mesh mesh
		{
			get
			{
				if (shared == null) { shared = new Mesh(); owned = true; }
				else if (!owned) { shared = new Mesh(shared) { name = shared.name + " Instance" }; owned = true; }
				return shared;
			}
			set { shared = value; owned = true; }
		}
	}
}
