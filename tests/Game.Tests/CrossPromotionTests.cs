/*
 * Exercises the cross-promotion feature in the simulated engine: the bundled app list chosen per
 * language, a background update read from content under the data path, the list view's opening,
 * closing, scrolling and item taps behind the parental gate, and the switch-app view shown when
 * the full edition is installed. Start builds the camera, prefabs and language that each case
 * needs. Remote writes the update config and images, and the cases call it before Start creates
 * the controller.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class CrossPromotionTests
	{
		// a main camera over the 1024x768 UI, the prefabs and the cross-promotion controller
		static CPStateController Start(MageAppUILang lang = MageAppUILang.en)
		{
			var cam = new GameObject("Main Camera");
			// Tagged MainCamera so that main-camera lookups find it.
			cam.tag = "MainCamera";
			cam.transform.position = new Vector3(0f, 0f, -10f);
			cam.AddComponent<Camera>().orthographic = true;
			cam.AddComponent<CameraSizeToUIView>();
			CrossPromotionPrefabs.Register();
			AppState.Instance.CurrentLang = lang;
			return CPStateController.Instance;
		}

		static string[] Ids(List<CP31AppInfo> apps) { return apps.Select(a => a.shortBundleId).ToArray(); }

		// the "remote" server (DLC.SuffixContentUri): a folder of this machine under Application.dataPath
		static void Remote(string config, params string[] images)
		{
			// DataPath becomes a "data" folder beside the persistent data folder, and the config
			// and images go under its DLC suffix path in UI/CP.
			EngineHost.DataPath = Path.Combine(Path.GetDirectoryName(EngineHost.PersistentDataPath), "data");
			string folder = Path.Combine(EngineHost.DataPath, AppSettings.Instance.DLC.SuffixContentUri, "UI", "CP");
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "cp31.json"), config);
			// Every image is a 4×4 PNG, which is why a loaded update image later reports width 4.
			foreach (string name in images)
				File.WriteAllBytes(Path.Combine(folder, name + ".png"), new Texture2D(4, 4).EncodeToPNG());
		}

		const string NewConfig = "{\"seq\":[\"n1\",\"n2\"],\"apps\":{\"n1\":{\"appId\":\"org.n1\"},\"n2\":{\"appId\":\"org.n2\"}},\"en\":{\"n1\":{\"iLabel\":\"N1\"}}}";

		[Fact]
		public void BundledList_ForTheCurrentLanguage()
		{
			EngineHost.Reset();
			var cp = Start();
			Assert.Equal(new[] { "farm", "zoo", "abc" }, Ids(cp.appDataHolder.Apps));
			Assert.Equal("market://details?id=org.example.farm", cp.appDataHolder.Apps[0].uriInStore);

			// Changing only the language makes Apps return the Chinese sequence, which has two
			// apps in a different order.
			AppState.Instance.CurrentLang = MageAppUILang.cn;
			Assert.Equal(new[] { "zoo", "farm" }, Ids(cp.appDataHolder.Apps));
			Assert.Equal("动物园", cp.appDataHolder.Apps[0].langInfo.iconLabel);
			// a language without its own block takes the default language's
			Assert.Equal("Farm", cp.appDataHolder.GetSequenceApp(MageAppUILang.ru)[0].langInfo.iconLabel);
		}

		[Fact]
		public void CheckVariableForKross_OneAppIsAnEmptyList()
		{
			EngineHost.Reset();
			// The resource registered at the path the controller loads has a single app and an
			// empty English block. For it, CheckVariableForKross sets its bool to true.
			EngineHost.RegisterResource("UI/CP/cp31", new TextAsset("{\"seq\":[\"a\"],\"apps\":{\"a\":{\"appId\":\"org.a\"}},\"en\":{}}"));
			Start();
			var check = new CheckVariableForKross { Bool = new FsmBool() };
			check.OnEnter();
			Assert.True(check.Bool.Value);
		}

		[Fact]
		public void BackgroundUpdate_SwapsInTheRemoteListAndImages()
		{
			EngineHost.Reset();
			Remote(NewConfig, "n1", "n1_hot", "n2", "n2_hot");
			PlayerPrefs.SetString(AppState.EventTypes.cpRemoteUpdateData, "Run");   // the last run ended during an update
			var cp = Start();
			// Right after Start the bundled list is still in use; the swap to the update happens
			// only once frames run.
			Assert.Equal("farm", cp.appDataHolder.Apps[0].shortBundleId);
			EngineHost.RunFrames(2);

			Assert.Equal(new[] { "n1", "n2" }, Ids(cp.appDataHolder.Apps));
			// ActiveUpdate 1 names the first update folder now in use, and the loading state ends
			// at Ready.
			Assert.Equal(1, cp.ActiveUpdate);
			Assert.Equal(DLCLoader.LoadingState.Ready, cp.UpdateState);
			Assert.Equal(4, cp.SmartLoadImage("n1").width);
		}

		[Fact]
		public void FailedUpdate_KeepsTheBundledList()
		{
			EngineHost.Reset();
			Remote(NewConfig, "n1", "n1_hot");   // n2's images are missing
			PlayerPrefs.SetInt("mg_CP31_ActiveUpdate", 2);   // an update folder that is not there
			var cp = Start();
			// An ActiveUpdate that points at an absent folder is reset to 0 as soon as the
			// controller starts, before any frame runs.
			Assert.Equal(0, cp.ActiveUpdate);
			EngineHost.RunFrames(2);

			// Because some of the config's images are absent, the update is not taken: the bundled
			// list stays, ActiveUpdate stays 0, and the state still ends at Ready.
			Assert.Equal(new[] { "farm", "zoo", "abc" }, Ids(cp.appDataHolder.Apps));
			Assert.Equal(0, cp.ActiveUpdate);
			Assert.Equal(DLCLoader.LoadingState.Ready, cp.UpdateState);
		}

		[Fact]
		public void View_OpensOneItemPerAppAndClosesOnEscape_MenuLockedAround()
		{
			EngineHost.Reset();
			Start();
			new GameObject("Proxy").AddComponent<MageAppUIEventProxy>();
			Messenger.Broadcast(AppState.EventTypes.cpBeforeCreateUIView);
			Messenger.Broadcast<GameObject>(AppState.EventTypes.cpCreateUIView, null);
			EngineHost.RunFrames(3);

			Assert.NotNull(GameObject.Find("CPUIView"));
			// Items are named CPAppItem0 onward, one per app, and each label shows the app's icon
			// label; with three apps there is no CPAppItem3.
			Assert.Equal(new[] { "Farm", "Zoo", "ABC" }, Enumerable.Range(0, 3).Select(i =>
				GameObject.Find("CPAppItem" + i).GetComponentInChildren<TextMesh>().text).ToArray());
			Assert.Null(GameObject.Find("CPAppItem3"));
			Assert.True(AppState.Instance.IsShowUIView);

			EngineHost.Key(KeyCode.Escape);
			EngineHost.RunSeconds(2f);   // the button's effect, the fade out, the fade in
			Assert.Null(GameObject.Find("CPUIView"));
			Assert.False(AppState.Instance.IsShowUIView);
			// The "Lock flag:" log lines show the menu locked (True) while the view is open and
			// unlocked (False) after it closes, in that order.
			Assert.Equal(new[] { "True", "False" }, EngineHost.Log.Where(l => l.Contains("Lock flag: "))
				.Select(l => l.Split("Lock flag: ")[1].Split(' ')[0]).ToArray());
		}

		[Fact]
		public void ItemTap_OpensStorePageBehindTheParentalGate()
		{
			EngineHost.Reset();
			// The parental gate prefab is registered before Start so that a tap on a store link
			// can instantiate it.
			EngineHost.CreatePrefab("UI/ParentalGateUIView").AddComponent<BaseParentalGateController>();
			Start();
			Messenger.Broadcast<GameObject>(AppState.EventTypes.cpCreateUIView, null);
			EngineHost.RunSeconds(1.5f);   // touches are taken after delayTimeToStartTouch

			// Screen points are UI positions offset by the screen centre (512, 384): 512 + 256 =
			// 768 and 384 − 122 = 262.
			EngineHost.Click(768f, 262f);   // the second item (x 256, y -122)
			EngineHost.RunFrames(5);
			Assert.Empty(EngineHost.OpenedUrls);
			string question = EngineHost.Log.Last(l => l.StartsWith("ParentalGate: "));
			// Substring(14) drops the "ParentalGate: " prefix, leaving "a x b = …"; the two
			// factors are parsed and their product is typed in as the answer.
			int[] ab = question.Substring(14).Split(" = ")[0].Split(" x ").Select(int.Parse).ToArray();
			EngineHost.PressGui((ab[0] * ab[1]).ToString());
			EngineHost.RunFrames(3);
			Assert.Equal(new[] { "market://details?id=org.example.zoo" }, EngineHost.OpenedUrls);
		}

		[Fact]
		public void List_ClosesByATapOnItsCloseButton()
		{
			EngineHost.Reset();
			new GameObject("InputMT").AddComponent<InputMT>();   // the buttons' touches
			Start();
			Messenger.Broadcast<GameObject>(AppState.EventTypes.cpCreateUIView, null);
			EngineHost.RunSeconds(1.5f);
			Assert.NotNull(GameObject.Find("CPUIView"));

			// The same centre offset applies here: 512 + 448 = 960 and 384 + 320 = 704.
			EngineHost.Click(960f, 704f);   // the close button (x 448, y 320)
			EngineHost.RunSeconds(1f);
			Assert.Null(GameObject.Find("CPUIView"));
		}

		[Fact]
		public void List_ScrollsByDrag()
		{
			EngineHost.Reset();
			Start();
			Messenger.Broadcast<GameObject>(AppState.EventTypes.cpCreateUIView, null);
			EngineHost.RunSeconds(1.5f);
			var list = GameObject.Find("AppItemController").transform;
			Assert.Equal(0f, list.localPosition.y);

			// Ten steps from y 300 to 450 move the finger 150 pixels, and the list ends between
			// 150 and 244.1 units up.
			EngineHost.Drag(768f, 300f, 768f, 450f, 10);
			EngineHost.RunSeconds(1f);
			Assert.InRange(list.localPosition.y, 150f, 244.1f);   // follows the finger, then settles within the list
		}

		[Fact]
		public void SwitchApp_ShownWhenFullEditionInstalled_RestartsOnClose()
		{
			EngineHost.Reset();
			EngineHost.RegisterScene(0, "Loader", () => new GameObject("Loader"));
			Start();
			// With the full edition's id among the installed apps, the switch controller takes
			// over: within ten frames the existing MENU object is destroyed and the switch view is
			// instantiated.
			EngineHost.SetInstalledApps(AppSettings.Instance.appInfo.FullVersionAppId);
			var menu = new GameObject("MENU");
			Assert.NotNull(FVTSwitchAppController.Instance);
			EngineHost.RunFrames(10);
			Assert.False(menu);   // the scene is cleared for the view
			Assert.NotNull(GameObject.Find("SwitchAppUIView(Clone)"));

			EngineHost.Click(512f, 384f);   // on the button: the full edition opens
			EngineHost.RunFrames(3);
			Assert.Equal(new[] { AppSettings.Instance.appInfo.FullVersionAppId }, EngineHost.OpenedApps);

			// A click away from the button loads scene 0, the registered Loader scene.
			EngineHost.Click(40f, 40f);   // beside it: back to the lite edition from scene 0
			EngineHost.RunFrames(10);
			Assert.Equal("Loader", Application.loadedLevelName);
			Assert.NotNull(GameObject.Find("Loader"));
		}
	}
}
