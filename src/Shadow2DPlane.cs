using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plane receiving the 2D shadows of its casters: its camera sees the casters moved into their shadow pose.
/// Registers itself with the Shadow2DManager, which sorts and updates the planes.
/// </summary>
public class Shadow2DPlane : MonoBehaviour {

	public Camera cam;

	/// <summary>
	/// replacement shader and tag for drawing the shadows of this plane (the manager's are used when empty)
	/// </summary>
	public Shader CasterShader = null;
	public string CasterShaderTag = null;

	private List<Shadow2DCaster> casters = new List<Shadow2DCaster>();
	private List<Shadow2DCaster> shadowed = new List<Shadow2DCaster>();
	private Shadow2DManager manager;
	private float z0;

	public void AddCaster(Shadow2DCaster caster) {
		if (!casters.Contains(caster)) {
			casters.Add(caster);
		}
	}

	public void RemoveCaster(Shadow2DCaster caster) {
		casters.Remove(caster);
		shadowed.Remove(caster);
	}

	void OnEnable() {
		manager = Shadow2DManager.Instance;
		if (manager != null) {
			manager.AddPlane(this);
		}
		Camera.onPreRender += OnShadowPreRender;
		Camera.onPostRender += OnShadowPostRender;
	}

	void OnDisable() {
		Camera.onPreRender -= OnShadowPreRender;
		Camera.onPostRender -= OnShadowPostRender;
		if (manager != null) {
			manager.RemovePlane(this);
		}
	}

	/// <summary>
	/// Collects the casters that may cast on this plane and puts the camera at the plane.
	/// </summary>
	/// <returns>false when the plane is out of the view or nothing casts on it.</returns>
	public bool UpdatePlane(Shadow2DManager shadow_manager, float min_z, float max_z) {

		manager = shadow_manager;
		z0 = transform.position.z;
		shadowed.Clear();

		if (!isActiveAndEnabled || cam == null || z0 <= min_z || z0 >= max_z) {
			return false;
		}

		Bounds bounds = new Bounds();
		int vertex_count = 0;
		Matrix4x4 matrix = transform.worldToLocalMatrix;

		for (int i = 0; i < casters.Count; ++i) {
			if (casters[i] != null && casters[i].ShadowPossible(min_z, max_z, z0, 1f, shadow_manager, ref bounds, ref vertex_count, matrix)) {
				shadowed.Add(casters[i]);
			}
		}

		if (shadowed.Count == 0) {
			return false;
		}

		Transform main = Camera.main.transform;
		cam.transform.position = new Vector3(main.position.x, main.position.y, z0);
		cam.transform.rotation = main.rotation;

		return true;

	}

	void OnShadowPreRender(Camera c) {
		if (c != cam) {
			return;
		}
		for (int i = 0; i < shadowed.Count; ++i) {
			shadowed[i].ToShadow(z0, 1f, manager);
		}
	}

	void OnShadowPostRender(Camera c) {
		if (c != cam) {
			return;
		}
		for (int i = 0; i < shadowed.Count; ++i) {
			shadowed[i].FromShadow(true);
		}
	}

}
