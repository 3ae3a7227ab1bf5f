/*
 * Transform and component helpers. They build and search hierarchy paths, switch renderers,
 * colliders and behaviours on or off down a hierarchy, and hit-test a ray against a sprite's
 * texture alpha. The screen-pointer hit test builds a ray from the mouse and hands it to the ray
 * overload, which checks the bounds or mesh collider first and then the texture.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Beldero.Utils
{
	public static class ObjectUtils
	{
		/// "/root/child/leaf"
		public static string HierarchyPath(this Transform t)
		{
			// Works up from the leaf, putting each parent's name in front.
			string path = "/" + t.name;
			for(Transform p = t.parent; p != null; p = p.parent)
				path = "/" + p.name + path;
			return path;
		}

		/// The shallowest descendant of root whose path below root ends with the given "/a/b/" path.
		public static Transform FindPartial(Transform root, string path)
		{
			// Breadth-first search. Each entry carries its path below root, such as "/a/b/", so
			// root itself is never matched. The first match is the shallowest one, and children of
			// the same parent are checked in child order.
			var queue = new Queue<KeyValuePair<Transform, string>>();
			queue.Enqueue(new KeyValuePair<Transform, string>(root, "/"));

			while(queue.Count > 0)
			{
				var item = queue.Dequeue();
				Transform t = item.Key;

				for(int i = 0; i < t.childCount; i++)
				{
					Transform child = t.GetChild(i);
					string child_path = item.Value + child.name + "/";
					if(child_path.EndsWith(path))
						return child;
					queue.Enqueue(new KeyValuePair<Transform, string>(child, child_path));
				}
			}

			// No descendant path ends with the given path.
			return null;
		}

		/// Shows or hides: renderers and colliders, and with all_components every behaviour too.
		public static void EnableAllComponents(GameObject go, bool enabled, bool all_components, bool include_nested = true, bool include_this = true)
		{
			if(include_this)
			{
				foreach(Component c in go.GetComponents<Component>())
				{
					// Only Renderers, Colliders and, with all_components, Behaviours are switched;
					// Transforms and other components keep their state.
					if(c is Renderer || c is Collider || (all_components && c is Behaviour))
						SetComponentEnabled(c, enabled);
				}
			}

			if(include_nested)
			{
				Transform t = go.transform;
				// Nested children always include themselves; include_this affects only the top
				// object.
				for(int i = 0; i < t.childCount; i++)
					EnableAllComponents(t.GetChild(i).gameObject, enabled, all_components, true, true);
			}
		}

		public static void SetComponentEnabled(Component c, bool enable)
		{
			if(c is Behaviour)
				((Behaviour)c).enabled = enable;
			else if(c is Renderer)
				((Renderer)c).enabled = enable;
			else if(c is Collider)
				((Collider)c).enabled = enable;
		}

		/// Hit test under the pointer (cam null = the main camera).
		public static bool DetectSpriteCollision(Transform tfm, float alpha, Camera cam)
		{
			if(cam == null)
				cam = Camera.main;
			if(cam == null)
				return false;

			Ray ray = cam.ScreenPointToRay(Input.mousePosition);
			return DetectSpriteCollision(tfm, alpha, ray, cam.farClipPlane, new Bounds(), true);
		}

		/// Hit test of a world ray against the object's sprite: the local bounds (the mesh's with
		/// mesh_bounds) give the texture coordinates, and the texture's alpha there must reach alpha.
		public static bool DetectSpriteCollision(Transform tfm, float alpha, Ray ray, float distance, Bounds bounds, bool mesh_bounds)
		{
			if(tfm == null || !tfm.gameObject.activeInHierarchy)
				return false;

			var renderer = tfm.GetComponent<Renderer>();
			if(renderer == null || !renderer.enabled)
				return false;

			var w2l = tfm.worldToLocalMatrix;
			// The ray is moved into local space, so the bounds and the mesh are compared in the
			// object's own coordinates.
			ray.origin		= w2l.MultiplyPoint(ray.origin);
			ray.direction	= w2l.MultiplyVector(ray.direction);

			Vector2 uv;
			var mesh_collider = tfm.GetComponent<Collider>() as MeshCollider;

			if(mesh_collider != null)
			{
				RaycastHit hit;
				if(!mesh_collider.Raycast(ray, out hit, distance))
					return false;
				uv = hit.textureCoord;
			}
			else
			{
				// Without a mesh collider, only the local x and y of the ray origin are used.
				// Example: bounds min (-1,-1), size (2,2) and origin (0.5,0) give uv (0.75,0.5); a
				// uv outside 0..1 is a miss.
				if(mesh_bounds)
				{
					var mesh_filter = tfm.GetComponent<MeshFilter>();
					if(mesh_filter == null || mesh_filter.sharedMesh == null)
						return false;
					bounds = mesh_filter.sharedMesh.bounds;
				}

				Vector3 origin = ray.origin;
				uv.x = (origin.x - bounds.min.x) / bounds.size.x;
				uv.y = (origin.y - bounds.min.y) / bounds.size.y;

				if(uv.x < 0f || uv.x > 1f || uv.y < 0f || uv.y > 1f)
					return false;
			}

			var material = renderer.sharedMaterial;
			var tex = material != null ? material.mainTexture as Texture2D : null;
			// Without a Texture2D, alpha can't be read, so any hit inside the shape counts.
			if(tex == null)
				return true;

			try
			{
				// GetPixelBilinear throws UnityException on a texture that isn't readable; that
				// case also counts as a hit.
				return tex.GetPixelBilinear(uv.x, uv.y).a >= alpha;
			}
			catch(UnityException)
			{
				return true;
			}
		}

		public static void ResetToParent(this Transform t, Transform parent)
		{
			// Resets the local position, rotation and scale so the object sits exactly on the new
			// parent.
			t.parent			= parent;
			t.localPosition		= Vector3.zero;
			t.localRotation		= Quaternion.identity;
			t.localScale		= Vector3.one;
		}
	}
}
