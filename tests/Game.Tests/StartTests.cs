/*
 * Checks app start-up against the scene, screen, language and install state set through
 * EngineHost. It covers the loader scene handing over to the main scene with AppState and its
 * services, and the UI language taken from the system and then kept in PlayerPrefs. It also covers
 * the aspect ratio and camera size for a screen, sibling links that open an installed app or else
 * a store page, and JustLite removing itself in the Full edition. MainCamera makes the
 * orthographic camera tagged MainCamera that several of these read.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class StartTests
	{
		static Camera MainCamera()
		{
			var go = new GameObject("Main Camera");
			go.tag = "MainCamera";
			var cam = go.AddComponent<Camera>();
			cam.orthographic = true;
			return cam;
		}

		[Fact]
		public void Scene0_LoadsMainSceneWithAppStateAndServices()
		{
			EngineHost.Reset();
			var ownSettings = new AppSettings();
			EngineHost.RegisterScene(0, "Loader", () =>
			{
				MainCamera();
				new GameObject("AppSetingsHolder").AddComponent<AppSetingsHolder>();
				// a holder that the scene gives its own settings before Awake keeps them
				var own = new GameObject("OwnSettings");
				own.SetActive(false);
				own.AddComponent<AppSetingsHolder>().appSettings = ownSettings;
				own.SetActive(true);
				var loader = new GameObject("Loader");
				loader.AddComponent<Animation>().clip = EngineHost.MakeAnimationClip("Splash", 1f);
				loader.AddComponent<LoadScene>();
			});
			EngineHost.RegisterScene(AppSettings.Instance.Scene.MainIndex, "Main", () => MainCamera());

			// After 0.5 s, the 1 s Splash clip still holds scene 0 and the plain holder has been
			// given settings; 3 s later scene 1 is loaded.
			EngineHost.LoadScene(0);
			EngineHost.RunSeconds(0.5f);
			Assert.Equal(0, Application.loadedLevel);
			Assert.Equal("org.example.game.lite", GameObject.Find("AppSetingsHolder").GetComponent<AppSetingsHolder>().appSettings.appInfo.AppId);
			Assert.Same(ownSettings, GameObject.Find("OwnSettings").GetComponent<AppSetingsHolder>().appSettings);
			EngineHost.RunSeconds(3f);

			Assert.Equal(1, Application.loadedLevel);
			var state = AppState.Instance;
			// AppState lives on _auto_AppState, and the services live on objects named _auto_ plus
			// their type, which the loop below looks up.
			Assert.Equal("_auto_AppState", state.name);
			Assert.Equal(1, state.loadingSceneIndex);
			Assert.IsType<ParentalGateService>(state.parentalGateSvc);
			// a Lite app with IAP off shows the full-version screen; push and sibling links run too
			foreach (string svc in new[] { "AppPushController", "AppDomainController", "GFVController", "CPStateController" })
				Assert.NotNull(GameObject.Find("_auto_" + svc));
			Assert.Null(GameObject.Find("_auto_IAPProxyService"));
			// A value of -1 is Unity's SleepTimeout.NeverSleep, so the screen is kept on.
			Assert.Equal(-1, Screen.sleepTimeout);
			Assert.Equal(60, Application.targetFrameRate);
			Assert.Equal(MageAppType.Lite, AppSettings.Instance.appInfo.ActiveAppType);
		}

		[Fact]
		public void Language_FromSystemThenKeptInPlayerPrefs()
		{
			EngineHost.Reset();
			EngineHost.SystemLanguage = SystemLanguage.Chinese;
			// SystemLanguage.Chinese maps to the cn UI language.
			Assert.Equal(MageAppUILang.cn, AppState.Instance.CurrentLang);

			// Russian is not among the supported languages: the default one is taken
			EngineHost.SystemLanguage = SystemLanguage.Russian;
			Assert.Equal(MageAppUILang.en, AppState.Instance.DefaultLang);

			// Setting CurrentLang stores "en" under LangUI. Once AppState is destroyed and made
			// again, the stored value wins over the Chinese system language.
			AppState.Instance.CurrentLang = MageAppUILang.en;
			Assert.Equal("en", PlayerPrefs.GetString("LangUI"));
			Object.DestroyImmediate(AppState.Instance.gameObject);
			EngineHost.SystemLanguage = SystemLanguage.Chinese;
			Assert.Equal(MageAppUILang.en, AppState.Instance.CurrentLang);
		}

		/// <summary>
		/// 4:3 and 16:9 (index 3) both give size 768, while 5:4 gives 819.2, which is 768 * 4/3 /
		/// (5/4). In all three cases one unit maps to one point.
		/// </summary>
		[Theory]
		[InlineData(1024, 768, MageAppAspectRatio.Aspect4by3, 0, 768f)]
		[InlineData(1920, 1080, MageAppAspectRatio.Aspect16by9, 3, 768f)]
		[InlineData(1280, 1024, MageAppAspectRatio.Aspect5by4, 0, 819.2f)]
		public void Aspect_AndCameraSizeForScreen(int w, int h, MageAppAspectRatio aspect, int index, float size)
		{
			EngineHost.Reset();
			EngineHost.SetScreen(w, h);
			// The aspect is worked out again after SetScreen, so each case reads its own screen.
			AppState.Instance.ResetAspect();
			var cam = MainCamera();
			cam.gameObject.AddComponent<CameraSizeToUIView>();

			Assert.Equal(aspect, AppState.Instance.Aspect);
			Assert.Equal(index, AppState.Instance.AspectIndex);
			Assert.Equal(size, cam.orthographicSize, 2);
			Assert.Equal(1f, MgCommonUtils.ScaleUnitToPoint(cam), 3);
		}

		[Fact]
		public void AppDomain_OpensInstalledSiblingElseItsStorePage()
		{
			EngineHost.Reset();
			var domain = AppDomainController.Instance;
			Assert.False(domain.AppIsInstalled("sibling"));

			// neither edition installed: this app is Lite, so the Lite store page
			Assert.True(domain.GoAppLink("sibling"));
			Assert.Equal("market://details?id=org.example.sibling.lite", Assert.Single(EngineHost.OpenedUrls));
			Assert.Empty(EngineHost.OpenedApps);

			// installed later: the started refresh finds it and tells the listeners
			string changed = null;
			Messenger.AddListener<string, bool>("mg_adChangeStateAppLink", (key, installed) => changed = key + installed);
			// Only the Full package is installed, yet the sibling key counts as installed and
			// opens that package.
			EngineHost.SetInstalledApps("org.example.sibling.full");
			EngineHost.RunFrames(10);
			Assert.Equal("siblingTrue", changed);
			Assert.True(domain.AppIsInstalled("sibling"));

			domain.GoAppLink("sibling");
			Assert.Equal("org.example.sibling.full", Assert.Single(EngineHost.OpenedApps));
			// A key with no sibling entry opens nothing and returns false.
			Assert.False(domain.GoAppLink("unknown"));
		}

		[Fact]
		public void JustLite_RemovesItselfOnlyInFullEdition()
		{
			EngineHost.Reset();
			var lite = new GameObject("lite").AddComponent<JustLite>();
			var info = AppSettings.Instance.appInfo;
			// ActiveAppType is changed on the shared settings object, so the finally block
			// restores Lite for the tests that follow.
			info.ActiveAppType = MageAppType.Full;
			try
			{
				var full = new GameObject("full").AddComponent<JustLite>();
				EngineHost.RunFrames(1);
				// The full component, added while the type is Full, is destroyed within a frame
				// and compares equal to null through Unity's overloaded ==. The lite component,
				// added before the switch, survives.
				Assert.True(full == null);
				Assert.True(lite != null);
			}
			finally
			{
				info.ActiveAppType = MageAppType.Lite;
			}
		}
	}
}
