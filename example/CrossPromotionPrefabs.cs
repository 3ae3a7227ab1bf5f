using UnityEngine;

// The cross-promotion prefabs that the code loads with Resources.Load: the list view (AppSettings.CP.UriPrefabs), laid out in
// screen pixels times the menu's UI points a pixel (UIPrefabs.Unit; its close button is at 960,704 on a 1024x768 screen),
// and the view offered when the full edition is installed (UI/SwitchAppUIView), one unit a pixel under its own camera.
public static class CrossPromotionPrefabs
{
	public static void Register()
	{
		RegisterCPView("UI/CPUIView");
		RegisterSwitchAppView("UI/SwitchAppUIView");

		// the project ships no pictures for the bundled list (src/Resources/UI/CP/cp31.json): blank icons and banner
		foreach (string image in new[] { "farm", "farm_hot", "zoo", "abc" })
			EngineHost.RegisterResource("UI/CP/" + image, new Texture2D(2, 2) { name = image });
	}

	// root with CPUIViewManager; AppHotController/AppHot (banner, h1, h2); AppItemController/bgItem (a tile of two items)
	// and CPAppItem/AppItem (icon with its collider and label), copied once per app; a close button kept out of the list's touches
	static void RegisterCPView(string path)
	{
		float u = UIPrefabs.Unit();
		GameObject root = EngineHost.CreatePrefab(path);
		root.transform.localPosition = new Vector3(0f, 0f, -5f);

		GameObject hot = Child(Child(root, "AppHotController", new Vector3(-256f * u, 0f, 0f)), CP31AppInfo.bannerName, Vector3.zero);
		Quad(hot, 400f * u, 600f * u);
		Child(hot, "h1", Vector3.zero).AddComponent<TextMesh>();
		Child(hot, "h2", Vector3.zero).AddComponent<TextMesh>();
		hot.AddComponent<CPAppHotInfo>();

		GameObject items = Child(root, "AppItemController", new Vector3(256f * u, 0f, 0f));
		Quad(Child(items, "bgItem", Vector3.zero), 240f * u, 488f * u);
		GameObject item = Child(Child(items, CP31AppInfo.appItemName, new Vector3(0f, 122f * u, 0f)), "AppItem", Vector3.zero);
		Quad(item, 200f * u, 200f * u);
		item.AddComponent<BoxCollider>().size = new Vector3(200f * u, 200f * u, 1f);
		Child(item, "Label", new Vector3(0f, -110f * u, 0f)).AddComponent<TextMesh>();
		item.AddComponent<CPAppItemInfo>();

		GameObject close = Child(root, "CloseButton", new Vector3(448f * u, 320f * u, 0f));
		close.tag = "TKIgnoreBound";
		close.AddComponent<BoxCollider>().size = new Vector3(96f * u, 96f * u, 1f);
		close.AddComponent<CPUIViewClose>().widgetSettings = new ButtonWidget.ButtonWidgetSettings { touchEffect = new TouchEffectParameters() };

		root.AddComponent<CPUIViewManager>().parentalGate = true;
	}

	// its own camera (the controller clears the scene before showing it) and the button that opens the full edition
	static void RegisterSwitchAppView(string path)
	{
		GameObject root = EngineHost.CreatePrefab(path);
		GameObject cam = Child(root, "Camera", new Vector3(0f, 0f, -10f));
		Camera camera = cam.AddComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = 384f;

		GameObject button = Child(root, "SwitchAppButton", Vector3.zero);
		Quad(button, 300f, 200f);
		button.AddComponent<BoxCollider>().size = new Vector3(300f, 200f, 1f);
		button.AddComponent<FVTSwitchAppButton>();
	}

	static GameObject Child(GameObject parent, string name, Vector3 localPosition)
	{
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = localPosition;
		return go;
	}

	// a blank textured quad of the given size (its renderer's bounds)
	internal static void Quad(GameObject go, float width, float height)
	{
		var mesh = new Mesh();
		mesh.vertices = new Vector3[] {
			new Vector3(-width / 2, -height / 2, 0f), new Vector3(width / 2, -height / 2, 0f),
			new Vector3(-width / 2, height / 2, 0f), new Vector3(width / 2, height / 2, 0f) };
		go.AddComponent<MeshFilter>().sharedMesh = mesh;
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Texture"));
	}
}
