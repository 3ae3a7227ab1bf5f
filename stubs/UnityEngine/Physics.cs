// Stand-in for the Unity engine: colliders, layer masks and ray hits against collider bounds computed from the transform (not Unity's code).
using System;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] _names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

		public int value { get; set; }

		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

		public static int NameToLayer(string layerName) { return Array.IndexOf(_names, layerName); }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;

		// the world box of the collider
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		internal bool Hittable(int layerMask) { return enabled && gameObject.activeInHierarchy && (layerMask & (1 << gameObject.layer)) != 0; }

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default(RaycastHit);
			float d;
			Bounds b = bounds;
			// a ray that starts inside the collider does not hit it
			if (!b.IntersectRay(ray, out d) || b.Contains(ray.origin) || d > maxDistance) return false;
			Vector3 p = ray.GetPoint(d);
			Vector3 size = b.size;
			hitInfo = new RaycastHit
			{
				distance = d,
				collider = this,
				textureCoord = new Vector2(size.x > 0f ? (p.x - b.min.x) / size.x : 0f, size.y > 0f ? (p.y - b.min.y) / size.y : 0f)
			};
			return true;
		}

		// the world box around a local box
		internal Bounds WorldBox(Vector3 center, Vector3 size)
		{
			Vector3 e = size * 0.5f;
			Matrix4x4 m = transform.localToWorldMatrix;
			Bounds b = new Bounds(m.MultiplyPoint3x4(center - e), Vector3.zero);
			for (int i = 1; i < 8; i++)
				b.Encapsulate(m.MultiplyPoint3x4(center + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
			return b;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		public override Bounds bounds { get { return WorldBox(center, size); } }
	}

	public class MeshCollider : Collider
	{
		Mesh _mesh;
		public Mesh sharedMesh
		{
			get { if (_mesh == null) { MeshFilter mf = GetComponent<MeshFilter>(); if (mf != null) _mesh = mf.sharedMesh; } return _mesh; }
			set { _mesh = value; }
		}
		public override Bounds bounds
		{
			get { Mesh m = sharedMesh; return m != null ? WorldBox(m.bounds.center, m.bounds.size) : base.bounds; }
		}
	}

	public struct RaycastHit
	{
		public float distance { get; set; }
		public Vector2 textureCoord { get; internal set; }
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

		// the nearest hit among the enabled colliders of active objects (FindObjectsOfType gives only active ones)
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = default(RaycastHit);
			bool found = false;
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				RaycastHit h;
				if (c.Hittable(layerMask) && c.Raycast(ray, out h, maxDistance) && (!found || h.distance < hitInfo.distance))
				{
					hitInfo = h;
					found = true;
				}
			}
			return found;
		}
	}

	public class Collision2D { }

	public class Collider2D : Behaviour
	{
		public Vector2 offset { get; set; }
		protected virtual Vector2 LocalSize { get { return Vector2.zero; } }

		public Bounds bounds
		{
			get
			{
				Vector2 s = LocalSize, o = offset;
				Matrix4x4 m = transform.localToWorldMatrix;
				Bounds b = new Bounds(m.MultiplyPoint3x4(new Vector3(o.x - s.x / 2f, o.y - s.y / 2f, 0f)), Vector3.zero);
				b.Encapsulate(m.MultiplyPoint3x4(new Vector3(o.x + s.x / 2f, o.y - s.y / 2f, 0f)));
				b.Encapsulate(m.MultiplyPoint3x4(new Vector3(o.x - s.x / 2f, o.y + s.y / 2f, 0f)));
				b.Encapsulate(m.MultiplyPoint3x4(new Vector3(o.x + s.x / 2f, o.y + s.y / 2f, 0f)));
				return b;
			}
		}

		public bool OverlapPoint(Vector2 point)
		{
			Bounds b = bounds;
			return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
		}
	}

	public struct RaycastHit2D
	{
		public float distance { get; set; }
		public Collider2D collider { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public static class Physics2D
	{
		public const int DefaultRaycastLayers = Physics.DefaultRaycastLayers;

		// the nearest 2D collider whose flat box the 3D ray crosses at the collider's z
		public static RaycastHit2D GetRayIntersection(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit2D best = default(RaycastHit2D);
			if (Math.Abs(ray.direction.z) < 1e-6f) return best;
			foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
			{
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				float t = (c.transform.position.z - ray.origin.z) / ray.direction.z;
				Vector3 p = ray.GetPoint(t);
				if (t < 0f || t > distance || !c.OverlapPoint(p) || best.collider != null && t >= best.distance) continue;
				best = new RaycastHit2D { distance = t, collider = c };
			}
			return best;
		}
	}
}
