using UnityEngine;

/// <summary>
/// Utility component adding shadows to a game object, as long as there's a shadow plane.
/// This won't cast light or make accurate shadows, but you can have a 2D shadow.
/// </summary>
public partial class Shadow2DCaster : MonoBehaviour {

	public Shadow2DPlane ShadowPlane;

	public float DistanceToPlane;

	private Vector3 save_pos;
	private Vector3 save_scale;
	private Vector3 shadow_pos;
	private Vector3 shadow_scale;
	private bool shadow_calculated = false;

	private static Matrix4x4[] bone_matrices = new Matrix4x4[64];

	public void SetShadowPlane(Shadow2DPlane shadow_plane) {

		if (ShadowPlane != null) {
			ShadowPlane.RemoveCaster(this);
		}

		ShadowPlane = shadow_plane;

		if (ShadowPlane != null) {
			ShadowPlane.AddCaster(this);
		}

	}

    /// <summary>
    /// Checks whether this caster might cast a shadow into the view or bounding box.
    /// </summary>
    /// <param name="z_min">Camera near-clipping plane z-coorindate.</param>
    /// <param name="z_max">Camera far-clipping plane z-coordinate.</param>
    /// <param name="z0">Runtime plane z-coordinate</param>
    /// <param name="alpha">Degree of transparency of casted shadow.</param>
    /// <param name="shadow_manager">Shadow manager.</param>
    /// <param name="bounds">Updates the bounding box in given parameter bounds.</param>
    /// <param name="vertex_count">Updates the count of vertex in given parameter.</param>
    /// <param name="matrix">Matrix4x4 transform matrix.</param>
	public bool ShadowPossible(float z_min, float z_max, float z0, float alpha, Shadow2DManager shadow_manager, ref Bounds bounds, ref int vertex_count, Matrix4x4 matrix) {

		float z = transform.position.z;
		bool possible = z > z_min && z < z_max && CanCast;
		if (possible && vertex_count >= 0) {

			shadow_calculated = false;
			ToShadow(z0, alpha, shadow_manager);
			UpdateBounds(ref bounds, ref vertex_count, matrix, transform);
			FromShadow();

			possible = vertex_count > 0;
		}

		return possible;

	}

	public bool CanCast {
		get {
			return DistanceToPlane > 0 && enabled && gameObject.activeInHierarchy;
		}
	}

	public void CalcShadowPosScale(float z0, float alpha, Shadow2DManager shadow_manager) {

		save_pos = transform.localPosition;
		save_scale = transform.localScale;

		Vector3 shadow_pos = transform.position;
		Vector3 shadow_scale = save_scale;

		// calculate relative alpha
		float ra = 1 - Mathf.Pow(2, -DistanceToPlane * shadow_manager.ShadowFading) * alpha;
		ra = Mathf.Clamp01(Mathf.Max(ra, 0.001f));

		// calculate shadow location

		Vector3 light_pos = Vector3.zero;
		float lambda = 1.0f;
		if (shadow_manager.LightObject != null) {
			light_pos = shadow_manager.LightObject.position;
			float dist = z0 - light_pos.z;
			float dist2 = dist - DistanceToPlane;
			lambda = dist / dist2;
			if (dist2 <= 0) {
				ra = -1;
			}
		}

		if (shadow_manager.LightObject != null) {
			if (ra >= 0) {
				shadow_pos.x = light_pos.x + (shadow_pos.x - light_pos.x) * lambda;
				shadow_pos.y = light_pos.y + (shadow_pos.y - light_pos.y) * lambda;
			}
		}
		else {
			shadow_pos.x += shadow_manager.ShadowShifting.x * DistanceToPlane;
			shadow_pos.y += shadow_manager.ShadowShifting.y * DistanceToPlane;
		}
        shadow_pos.z = z0 + shadow_manager.ShadowSpaceDepth * ra;
		this.shadow_pos = shadow_pos;

		if (shadow_manager.LightObject != null && ra >= 0) {
			shadow_scale.x *= lambda;
			shadow_scale.y *= lambda;
		}
        shadow_scale.z = 0;
		this.shadow_scale = shadow_scale;
		shadow_calculated = true;

	}

	public void ToShadow(float z0, float alpha, Shadow2DManager shadow_manager) {

		if (!shadow_calculated) {
			CalcShadowPosScale(z0, alpha, shadow_manager);
		}
		transform.position = shadow_pos;
		transform.localScale = shadow_scale;

	}

	public void FromShadow(bool reset = false) {
		transform.localPosition = save_pos;
		transform.localScale = save_scale;
		if (reset) {
			shadow_calculated = false;
		}
	}

	void Start() {
		if (ShadowPlane != null) {
			ShadowPlane.AddCaster(this);
		}
	}

	void OnDestroy() {
		if (ShadowPlane != null) {
			ShadowPlane.RemoveCaster(this);
		}
	}

	static void UpdateBounds(ref Bounds bounds, ref int count, Matrix4x4 matrix, Transform tfm) {

		var smr = tfm.GetComponent<SkinnedMeshRenderer>();
		if (smr) {
			UpdateBounds(ref bounds, ref count, matrix, smr);
		}
		else {
			var mf = tfm.GetComponent<MeshFilter>();
			if (mf) {
				UpdateBounds(ref bounds, ref count, matrix, mf);
			}
		}

		for (int i = 0; i < tfm.childCount; ++i) {
			var t = tfm.GetChild(i);
			UpdateBounds(ref bounds, ref count, matrix, t);
		}
	}

}
