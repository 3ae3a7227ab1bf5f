// Stand-in for the Unity engine: the host's side of the engine (scenes, resources, the frame loop, reset); src never calls it.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		static readonly Dictionary<int, (string name, Action build)> _scenes = new Dictionary<int, (string, Action)>();
		static bool _inFrame;
		static int? _pendingScene;
		static string _tempDir;

		public static readonly List<string> OpenedUrls = new List<string>();
		public static readonly List<string> Log = new List<string>();
		public static bool QuitRequested;

		// the phone's settings, as the host sets them
		public static SystemLanguage SystemLanguage = SystemLanguage.English;
		public static NetworkReachability InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string DataPath = AppContext.BaseDirectory.TrimEnd('/', '\\');
		public static string PersistentDataPath = Path.Combine(AppContext.BaseDirectory, "persistent");
		public static string PlayerPrefsFile = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");
		public static bool DebugBuild = true;

		internal static int SceneCount
		{
			get
			{
				int count = 0;
				foreach (int index in _scenes.Keys) count = Math.Max(count, index + 1);
				return count;
			}
		}

		public static void RegisterScene(int index, string name, Action build) { _scenes[index] = (name, build); }

		// loads now, or at the end of the frame when called during one (as Application.LoadLevel does)
		public static void LoadScene(int index)
		{
			if (_inFrame) { _pendingScene = index; return; }
			if (!_scenes.TryGetValue(index, out var scene))
			{
				Debug.LogError("Scene '" + index + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject go in Engine.SceneObjects())
				if (go._transform._parent == null && !go._kept) Engine.DestroyNow(go);
			Application.loadedLevel = index;
			Application.loadedLevelName = scene.name;
			Engine._defer++;
			try { scene.build(); }
			finally { Engine._defer--; }
			Engine.SyncAll();
			Engine.BroadcastArg("OnLevelWasLoaded", index);
		}

		// An asset for Resources.Load; a GameObject registered here leaves the scene and becomes a prefab.
		public static void RegisterResource(string path, Object asset)
		{
			if (asset is GameObject go && go._transform._parent == null)
			{
				go._asset = true;
				Engine.SyncHierarchy(go);
			}
			Resources._registered[path] = asset;
		}

		// An empty prefab registered for Resources.Load; components added to it (or to children parented
		// to it before they get components) wait, as in a prefab, until it is instantiated.
		public static GameObject CreatePrefab(string path)
		{
			GameObject go = new GameObject(Path.GetFileName(path), true);
			RegisterResource(path, go);
			return go;
		}

		public static void RunSeconds(float seconds, float dt = 1f / 60f) { RunFrames((int)Math.Round(seconds / dt), dt); }

		public static void RunFrames(int n, float dt = 1f / 60f)
		{
			for (int i = 0; i < n; i++) Frame(dt);
		}

		static void Frame(float dt)
		{
			_inFrame = true;
			try
			{
				Time.Advance(dt);
				Input.BeginFrame();
				Engine.StartPending();
				float frameDelta = Time.deltaTime;
				while (Time.fixedDeltaTime > 0f && Time._fixedTime + Time.fixedDeltaTime <= Time.time)
				{
					Time._fixedTime += Time.fixedDeltaTime;
					Time.deltaTime = Time.fixedDeltaTime;
					Engine.Broadcast("FixedUpdate", b => b._started);
					Engine.ResumeCoroutines(Coroutine.Wait.FixedUpdate);
				}
				Time.deltaTime = frameDelta;
				Engine.Broadcast("Update", b => b._started);
				Engine.RunInvokes();
				Engine.ResumeCoroutines(Coroutine.Wait.Frame);
				Engine.Broadcast("LateUpdate", b => b._started);
				Camera.RenderAll();
				// OnGUI runs once per frame here; Unity calls it at least twice a frame, for the
				// Layout and the Repaint event, and again for each input event.
				Engine.Broadcast("OnGUI", b => b._started);
				Engine.ResumeCoroutines(Coroutine.Wait.EndOfFrame);
				Engine.RunDestroys();
			}
			finally { _inFrame = false; }
			if (_pendingScene != null)
			{
				int index = _pendingScene.Value;
				_pendingScene = null;
				LoadScene(index);
			}
		}

		// the phone sends the application to the background (true) or back (false)
		public static void ApplicationPause(bool paused) { Engine.BroadcastArg("OnApplicationPause", paused); }

		public static void Reset()
		{
			foreach (GameObject go in Engine._objects.ToArray())
				if (go._transform._parent == null) Engine.DestroyNow(go);
			Engine.Clear();
			_scenes.Clear();
			_inFrame = false;
			_pendingScene = null;
			Time.Reset();
			Application.Reset();
			Resources.Reset();
			OpenedUrls.Clear();
			Log.Clear();
			QuitRequested = false;
			SystemLanguage = SystemLanguage.English;
			InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			DataPath = AppContext.BaseDirectory.TrimEnd('/', '\\');
			DebugBuild = true;
			if (_tempDir != null && Directory.Exists(_tempDir)) Directory.Delete(_tempDir, true);
			_tempDir = Directory.CreateTempSubdirectory("engine").FullName;
			PersistentDataPath = Path.Combine(_tempDir, "persistent");
			PlayerPrefsFile = Path.Combine(_tempDir, "PlayerPrefs.json");
			PlayerPrefs.Reset();
			ResetInput();
			ResetGraphics();
			ResetMedia();
			ResetAndroid();
			ResetLibraries();
			ResetPlayMaker();
			ResetGui();
			ResetStart();
		}

		static partial void ResetInput();
		static partial void ResetGraphics();
		static partial void ResetMedia();
		static partial void ResetAndroid();
		static partial void ResetLibraries();
		static partial void ResetPlayMaker();
		static partial void ResetGui();
		static partial void ResetStart();
	}
}
