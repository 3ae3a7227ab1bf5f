/*
 * Runs 2D shadow planes each frame after animation updates. Planes register through AddPlane and
 * RemovePlane; LateUpdate sorts them from far to near, lets each plane update itself within the
 * main camera's z range, and sets up each active plane's camera as an orthographic shadow camera
 * that draws ShadowLayers into a ShadowSpaceDepth-deep slab. In filter mode it also keeps one
 * slice camera per plane, each drawing the main camera's scene between that plane and the next
 * farther one, and cuts the main camera's far clip down to the nearest plane. The main camera's
 * clear flags and far clip are saved when filter mode starts and restored when it ends.
 */
using UnityEngine;
using System.Collections.Generic;
using Beldero.Utils;

public class Shadow2DManager : MonoBehaviourSingleton<Shadow2DManager> {

	[HideInInspector]
	public List<Shadow2DPlane> Planes = new List<Shadow2DPlane>();

	/// <summary>
	/// fading of shadows with distance to plane
	/// </summary>
	public float ShadowFading;

	/// <summary>
	/// moves shadow at caster distance to plane into a shifting direction
	/// </summary>
	public float ShadowSpaceDepth = 0.01f;
	public Vector2 ShadowShifting = Vector2.one;
	public LayerMask ShadowLayers = -1;

	/// <summary>
	/// moves shadow due to an up-right light (as in CAD systems)
	/// </summary>
	public Transform LightObject = null;

	/// <summary>
	/// does it filter the cameras output?
	/// </summary>
	private bool WasFilter; // to detect changes
	public bool AsFilter = false;

	/// <summary>
	/// needed (non-default) shaders for 2D shadows to work properly
	/// </summary>
	public Shader FilterShader = null; // for filter mode
	public Shader AlphaClearShader = null; // for filter mode
	public Shader PlaneShader = null; // for planes using shadows
	public Shader CasterShader = null; // for drawing shadows
	public string CasterShaderTag = null;

	// to clear alpha channel on filter case
	private Material AlphaClearMaterial;

	// to keep old values
	private float farClipDistance = -1f;
	private CameraClearFlags clear_flags = CameraClearFlags.Color;


	private class PlaneSlice {
		public Shadow2DPlane plane;
		public Camera slice_cam;
	}
	private List<PlaneSlice> PlaneSlices = new List<PlaneSlice>();

	private static System.Comparison<Shadow2DPlane> ds;

	public void AddPlane(Shadow2DPlane plane) {
		Planes.Add(plane);
	}

	public void RemovePlane(Shadow2DPlane plane) {
		Planes.Remove(plane);
	}

	// used for filter mode
	private Camera CreateSliceCamera() {

		GameObject go = new GameObject("SliceCamera");
		go.transform.ResetToParent(transform);

		Camera cam = go.AddComponent<Camera>();

		return cam;

	}

	void LateUpdate() {

		// lazily create this

		if (AsFilter && AlphaClearMaterial == null) {
			// Only slice cameras created after this point receive the material, through their
			// Shadow2DAlphaClearer.
			AlphaClearMaterial = new Material(AlphaClearShader);
		}

		Camera c = Camera.main;
		Vector3 pos = c.transform.position;
		Quaternion rot = c.transform.rotation;

		float min_z, max_z;

		if (AsFilter) {

			// Saved only on the switch into filter mode, because the end of this method overwrites
			// the main camera's clear flags and far clip on every filter frame.
			if (!WasFilter) {
				clear_flags = c.clearFlags;
				farClipDistance = c.farClipPlane;
			}

			min_z = pos.z + c.nearClipPlane;
			// The saved far clip is used, since the camera's current one was cut to the nearest
			// plane last frame.
			max_z = pos.z + farClipDistance;

		}
		else {

			if (WasFilter) {
				c.clearFlags = clear_flags;
				c.farClipPlane = farClipDistance;
			}

			min_z = pos.z + c.nearClipPlane;
			max_z = pos.z + c.farClipPlane;
		}

		WasFilter = AsFilter;

		// Descending z, so index 0 is the plane farthest from the camera.
		Planes.Sort((Shadow2DPlane p0, Shadow2DPlane p1) => {

			Vector3 pos0 = p0.transform.position;
			return -pos0.z.CompareTo(p1.transform.position.z);

		});

		int slice_count = 0;

		for (int i = 0; i < Planes.Count; ++i) {

			// recompute plane

			Shadow2DPlane plane = Planes[i];
			if (!plane.UpdatePlane(this, min_z, max_z)) {
				continue;
			}

			// Slice records are reused between frames and only added when more planes are active
			// than before.
			if (PlaneSlices.Count <= slice_count) {
				PlaneSlices.Add(new PlaneSlice());
			}

			PlaneSlice psl = PlaneSlices[slice_count];

			psl.plane = plane;

			++slice_count;

		}

		// Leftover records lose their plane and their slice cameras are disabled, so they stop
		// rendering.
		for (int i = slice_count; i < PlaneSlices.Count; ++i) {
			PlaneSlice psl = PlaneSlices[i];
			psl.plane = null;
			if (psl.slice_cam != null) {
				psl.slice_cam.enabled = false;
			}
		}

		float next_slice_z = max_z;
		float next_far_clip = max_z;

		for (int i = 0; i < slice_count; i++) {

			int inv_i = slice_count - (i + 1);

			PlaneSlice psl = PlaneSlices[i];

			Camera shadow_cam = psl.plane.cam;

			shadow_cam.backgroundColor = Color.clear;
			shadow_cam.clearFlags = (AsFilter) ? CameraClearFlags.Nothing : CameraClearFlags.SolidColor;
			shadow_cam.cullingMask = ShadowLayers;
			shadow_cam.nearClipPlane = 0.0f;
			shadow_cam.farClipPlane = ShadowSpaceDepth;
			shadow_cam.orthographic = true;
			shadow_cam.orthographicSize = c.orthographicSize;
			shadow_cam.aspect = c.aspect;
			if (AsFilter) {
				shadow_cam.rect = c.rect;
			}
			// The offsets keep every camera below the main camera, in the range c.depth-1 to
			// c.depth. With two planes the order is slice 0 (-0.83), shadow 0 (-0.67), slice 1
			// (-0.5), shadow 1 (-0.33), then the main camera, so each plane's shadows are drawn
			// over the scene behind it.
			shadow_cam.depth = c.depth - (inv_i + 1) / (slice_count + 1f);

			// apply shader, if needed

			Shader shader = psl.plane.CasterShader;
			if (shader == null) {
				shader = CasterShader;
			}
			string shaderTag = psl.plane.CasterShaderTag;
			if (string.IsNullOrEmpty(shaderTag)) {
				shaderTag = CasterShaderTag;
			}

			// A plane's own shader or tag overrides the manager's defaults; with neither set,
			// normal shaders are used.
			if (shader != null || !string.IsNullOrEmpty(shaderTag)) {
				shadow_cam.SetReplacementShader(shader, shaderTag);
			}
			else {
				shadow_cam.ResetReplacementShader();
			}

			// This plane's z becomes the near edge of its slice, and later the far edge of the
			// next nearer slice.
			next_slice_z = shadow_cam.transform.position.z;
			shadow_cam = psl.slice_cam;

			if (AsFilter) {

				if (shadow_cam == null) {
					shadow_cam = CreateSliceCamera();
					psl.slice_cam = shadow_cam;
					Shadow2DAlphaClearer alpha_cleaner = shadow_cam.gameObject.AddComponent<Shadow2DAlphaClearer>();
					alpha_cleaner.AlphaClearMaterial = AlphaClearMaterial;
				}

				shadow_cam.transform.position = pos;
				shadow_cam.transform.rotation = rot;
				shadow_cam.enabled = true;
				shadow_cam.backgroundColor = c.backgroundColor;
				// Only the farthest slice clears with the main camera's saved flags; later slices
				// draw on top.
				shadow_cam.clearFlags = (i == 0) ? clear_flags : CameraClearFlags.Nothing;
				shadow_cam.cullingMask = c.cullingMask;
				shadow_cam.nearClipPlane = next_slice_z - pos.z;
				shadow_cam.farClipPlane = next_far_clip - pos.z;
				shadow_cam.orthographic = true;
				shadow_cam.orthographicSize = c.orthographicSize;
				shadow_cam.aspect = c.aspect;
				shadow_cam.rect = c.rect;
				shadow_cam.depth = c.depth - (inv_i + 1.5f) / (slice_count + 1f);

			}
			else {
				// Outside filter mode slice cameras are kept but disabled.
				if (shadow_cam != null) {
					shadow_cam.enabled = false;
				}
			}

			next_far_clip = next_slice_z;

		}

		if (AsFilter) {
			// The main camera now draws only the part nearer than the closest plane, without
			// clearing over the slices.
			c.clearFlags = (slice_count > 0) ? CameraClearFlags.Nothing : clear_flags;
			c.farClipPlane = next_slice_z - pos.z;
		}

	}

}
