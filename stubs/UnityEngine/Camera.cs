// Stand-in for the Unity engine: cameras with real orthographic and perspective projection that render in the frame loop, nothing drawn (not Unity's code).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Nothing = 4 }

	public enum CameraType { Game = 1 }

	public sealed class Camera : Behaviour
	{
		public delegate void CameraCallback(Camera cam);
		public static CameraCallback onPreRender;
		public static CameraCallback onPostRender;

		float _aspect = -1f;

		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public int cullingMask { get; set; } = -1;
		public CameraType cameraType { get; set; } = CameraType.Game;
		public RenderTexture targetTexture { get; set; }
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		public Rect pixelRect
		{
			get
			{
				float w = targetTexture != null ? targetTexture.width : Screen.width;
				float h = targetTexture != null ? targetTexture.height : Screen.height;
				Rect r = rect;
				float x0 = Mathf.Clamp01(r.xMin) * w, x1 = Mathf.Clamp01(r.xMax) * w;
				float y0 = Mathf.Clamp01(r.yMin) * h, y1 = Mathf.Clamp01(r.yMax) * h;
				return new Rect(x0, y0, x1 - x0, y1 - y0);
			}
		}

		public float aspect
		{
			get { if (_aspect > 0f) return _aspect; Rect r = pixelRect; return r.height > 0f ? r.width / r.height : 1f; }
			set { _aspect = value; }
		}

		/// <summary>
		/// Both bodies are empty, so no replacement shader is kept, unlike Unity, where later
		/// renders use it.
		/// </summary>
		public void SetReplacementShader(Shader shader, string replacementTag) { }
		public void ResetReplacementShader() { }

		// nothing is drawn; the render callbacks run as around a real render, the messages to the behaviours on the camera's object
		public void Render()
		{
			if (onPreRender != null) onPreRender(this);
			RenderMessage("OnPreRender");
			RenderMessage("OnPostRender");
			if (onPostRender != null) onPostRender(this);
		}

		void RenderMessage(string name)
		{
			foreach (Component c in gameObject._components.ToArray())
				if (c is Behaviour b && b._onEnabled && !b._destroyed) Engine.Message(b, name);
		}

		// the frame loop's render, after LateUpdate: each enabled camera, lowest depth first
		internal static void RenderAll()
		{
			List<Camera> list = new List<Camera>(allCameras);
			list.Sort((a, b) => a.depth.CompareTo(b.depth));
			foreach (Camera c in list) c.Render();
		}

		public static Camera[] allCameras
		{
			get
			{
				List<Camera> list = new List<Camera>();
				foreach (Camera c in FindObjectsOfType<Camera>())
					if (c.enabled) list.Add(c);
				return list.ToArray();
			}
		}
		public static int allCamerasCount { get { return allCameras.Length; } }

		public static Camera main
		{
			get
			{
				foreach (Camera c in allCameras)
					if (c.gameObject.tag == "MainCamera") return c;
				return null;
			}
		}

		// half extents of the view at distance z in camera space
		Vector2 HalfSize(float z)
		{
			float h = orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(h * aspect, h);
		}

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector2 hs = HalfSize(v.z);
			Vector3 local = new Vector3((2f * v.x - 1f) * hs.x, (2f * v.y - 1f) * hs.y, v.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 ScreenToViewportPoint(Vector3 p)
		{
			Rect r = pixelRect;
			return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }

		public Ray ViewportPointToRay(Vector3 v)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			return new Ray(near, orthographic ? transform.forward : near - transform.position);
		}

		public Ray ScreenPointToRay(Vector3 p) { return ViewportPointToRay(ScreenToViewportPoint(p)); }
	}
}
