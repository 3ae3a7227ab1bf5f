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
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		public override Bounds bounds { get { return new Bounds(center, size).Transformed(transform.localToWorldMatrix); } }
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
			get { Mesh m = sharedMesh; return m != null ? m.bounds.Transformed(transform.localToWorldMatrix) : base.bounds; }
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

	// src adds no 2D collider (and no 2D collider type is offered here), so a ray meets none.
	public struct RaycastHit2D
	{
		public float distance { get; }
		public Transform transform { get; }
	}

	public static class Physics2D
	{
		public static RaycastHit2D GetRayIntersection(Ray ray) { return default(RaycastHit2D); }
	}
}
