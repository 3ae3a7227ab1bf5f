using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

// The Unity player for this game, on the console: builds the scenes that the code loads, loads scene 0
// and runs frames; reads the player's device from standard input:
//   click X Y | key Escape | gui LABEL | frames N | quit
// With no input it runs a few seconds and exits. An optional argument is a scenario text file.
public static class Program
{
	const float StartSeconds = 4f;   // the splash, the loader's waits and the main scene's start
	const int FramesAfterInput = 30;

	static int _shownLevel = -1;
	static readonly HashSet<string> _shownServices = new HashSet<string>();

	public static int Main(string[] args)
	{
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

		EngineHost.SetScreen(1024, 768);
		EngineHost.RegisterScene(0, "Loader", BuildLoader);
		EngineHost.RegisterScene(AppSettings.Instance.Scene.MainIndex, "Main", BuildMain);
		CrossPromotionPrefabs.Register();
		UIPrefabs.Register();

		Console.WriteLine("[host] loading scene 0");
		EngineHost.LoadScene(0);
		Frames((int)(StartSeconds * 60));

		if (args.Length > 0)
			ScenarioHost.Run(args[0]);

		if (Console.IsInputRedirected)
		{
			string line;
			while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
			{
				if (!Command(line.Trim()))
					break;
			}
		}

		Console.WriteLine("[host] exit");
		return 0;
	}

	// One line of the player's device; false to stop.
	static bool Command(string line)
	{
		if (line.Length == 0)
			return true;
		Console.WriteLine("> " + line);
		string[] parts = line.Split(' ', 2);
		string arg = parts.Length > 1 ? parts[1].Trim() : string.Empty;
		switch (parts[0])
		{
			case "click":
				string[] xy = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				EngineHost.Click(float.Parse(xy[0]), float.Parse(xy[1]));
				Frames(FramesAfterInput);
				break;
			case "key":
				EngineHost.Key((KeyCode)Enum.Parse(typeof(KeyCode), arg));
				Frames(FramesAfterInput);
				break;
			case "gui":
				EngineHost.PressGui(arg);
				Frames(FramesAfterInput);
				break;
			case "frames":
				Frames(int.Parse(arg));
				break;
			case "quit":
				return false;
			default:
				Console.WriteLine("[host] unknown command: " + parts[0]);
				break;
		}
		return true;
	}

	// Runs frames one by one and tells which scene started and which services came up.
	static void Frames(int count)
	{
		for (int i = 0; i < count && !EngineHost.QuitRequested; i++)
		{
			EngineHost.RunFrames(1);

			if (Application.loadedLevel != _shownLevel)
			{
				_shownLevel = Application.loadedLevel;
				Console.WriteLine(string.Format("[host] {0:F2}s scene {1} ({2}) started", Time.time, _shownLevel, Application.loadedLevelName));
			}
			foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
			{
				if (t.parent == null && t.name.StartsWith(AppConfig.prefixAutoObject) && _shownServices.Add(t.name))
					Console.WriteLine(string.Format("[host] {0:F2}s {1} running", Time.time, t.name.Substring(AppConfig.prefixAutoObject.Length)));
			}
		}
		if (EngineHost.QuitRequested)
			Console.WriteLine("[host] the application quit");
	}

	// Scene 0: the loader with its splash animation, a camera, InputMT, the settings holder and the switch to the full version.
	static void BuildLoader()
	{
		MainCamera();

		new GameObject("InputMT").AddComponent<InputMT>();
		new GameObject("AppSetingsHolder").AddComponent<AppSetingsHolder>();
		new GameObject("FVTSwitchAppController").AddComponent<FVTSwitchAppController>();

		var loader = new GameObject("Loader");
		loader.AddComponent<Animation>().clip = EngineHost.MakeAnimationClip("Splash", 2f);
		loader.AddComponent<LoadScene>();
	}

	// The main scene: a camera tagged MainCamera (1024x768 landscape), the UI container with pictures pinned
	// to the screen's corners, the MENU hierarchy that MageAppUIEventProxy reads and the menu's buttons.
	static void BuildMain()
	{
		var cam = MainCamera();

		var ui = new GameObject(AppConfig.nameUIContainer);
		ui.transform.parent = cam.transform;
		ui.transform.localPosition = new Vector3(0f, 0f, 10f);
		ui.AddComponent<AdaptUIContainer>();
		Picture(ui, "Logo", 300f, 120f).AddComponent<AnchorWidget>().anchor = AnchorWidget.AnchorType.TopLeft;
		var ribbon = Picture(ui, "Ribbon", 240f, 80f).AddComponent<AnchorWidgetRZ>();
		ribbon.anchor = AnchorWidgetRZ.AnchorType.BottomRight;
		ribbon.offset[MageAppAspectRatio.Aspect16by9] = new Vector3(-20f, 20f, 0f);

		UIPrefabs.BuildMenu();
	}

	// an orthographic camera tagged MainCamera, sized to the UI by CameraSizeToUIView
	static GameObject MainCamera()
	{
		var cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0f, 0f, -10f);
		cam.AddComponent<Camera>().orthographic = true;
		cam.AddComponent<CameraSizeToUIView>();
		return cam;
	}

	// a flat picture of the given size in world units (a quad whose renderer's bounds the anchors read)
	static GameObject Picture(GameObject parent, string name, float w, float h)
	{
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		CrossPromotionPrefabs.Quad(go, w, h);
		return go;
	}
}
