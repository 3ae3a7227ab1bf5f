using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class CoreTests
	{
		[Fact]
		public void SingletonInstance_CreatesOneAutoObjectThatSurvivesASceneLoad()
		{
			EngineHost.Reset();
			EngineHost.RegisterScene(0, "Loader", () => new GameObject("Loader"));
			EngineHost.RegisterScene(1, "Main", () => new GameObject("Main"));
			EngineHost.LoadScene(0);

			var fader = MgScreenFaderController.Instance;
			Assert.Equal("_auto_MgScreenFaderController", fader.name);
			Assert.Same(fader, MgScreenFaderController.Instance);

			EngineHost.LoadScene(1);
			EngineHost.RunFrames(2);
			Assert.Null(GameObject.Find("Loader"));
			Assert.NotNull(GameObject.Find("Main"));
			Assert.Same(fader, MgScreenFaderController.Instance);
			Assert.Single(Object.FindObjectsOfType<MgScreenFaderController>());
		}

		[Fact]
		public void SingletonInScene_DuplicateDestroysItself_ReleaseLetsANewOneLoad()
		{
			EngineHost.Reset();
			var first = new GameObject("A").AddComponent<MgScreenFaderController>();
			var second = new GameObject("B").AddComponent<MgScreenFaderController>();
			EngineHost.RunFrames(1);
			Assert.Same(first, MgScreenFaderController.Instance);
			Assert.False(second);

			MgScreenFaderController.Release();
			EngineHost.RunFrames(1);
			Assert.False(first);
			Assert.Equal("_auto_MgScreenFaderController", MgScreenFaderController.Instance.name);
		}

		[Fact]
		public void WaitThenCallback_BySecondsAndByFrames()
		{
			EngineHost.Reset();
			var runner = new GameObject("Runner").AddComponent<MonoBehaviour>();
			int bySeconds = 0, byFrames = 0;
			runner.StartCoroutine(MgCoroutineHelper.WaitThenCallback(0.5f, () => bySeconds++));
			runner.StartCoroutine(MgCoroutineHelper.WaitThenCallback(2, () => byFrames++));

			EngineHost.RunFrames(1, 0.125f);
			Assert.Equal(0, byFrames);
			EngineHost.RunFrames(1, 0.125f);
			Assert.Equal(1, byFrames);
			EngineHost.RunFrames(1, 0.125f);
			Assert.Equal(0, bySeconds);
			EngineHost.RunFrames(1, 0.125f);
			Assert.Equal(1, bySeconds);
			EngineHost.RunFrames(10, 0.125f);
			Assert.Equal(1, bySeconds);
			Assert.Equal(1, byFrames);
		}

		[Fact]
		public void WaitThenCallback_StopsWhenItsObjectIsDeactivated()
		{
			EngineHost.Reset();
			var runner = new GameObject("Runner").AddComponent<MonoBehaviour>();
			bool called = false;
			runner.StartCoroutine(MgCoroutineHelper.WaitEndOfFrameThenCallback(() => called = true));
			runner.gameObject.SetActive(false);
			EngineHost.RunFrames(2);
			Assert.False(called);
			Assert.Null(runner.StartCoroutine(MgCoroutineHelper.WaitThenCallback(1, () => called = true)));
		}

		[Fact]
		public void MoveToBySpeed_SnapsToTargetAndRemovesItself()
		{
			EngineHost.Reset();
			GameObject go = null;
			EngineHost.RegisterScene(0, "Game", () =>
			{
				var parent = new GameObject("Parent");
				parent.transform.position = new Vector3(10, 0, 0);
				go = new GameObject("Mover");
				go.transform.parent = parent.transform;
				go.transform.localPosition = Vector3.zero;
				var mover = go.AddComponent<RM_MoveToBySpeed>();
				mover.destinationPosition = new Vector3(12.5f, 0, 0);
				mover.speed = 2;
			});
			EngineHost.LoadScene(0);

			EngineHost.RunFrames(2, 0.5f);
			Assert.Equal(12f, go.transform.position.x, 4);
			Assert.Equal(2f, go.transform.localPosition.x, 4);
			EngineHost.RunFrames(1, 0.5f);
			Assert.Equal(12.5f, go.transform.position.x, 4);
			Assert.Null(go.GetComponent<RM_MoveToBySpeed>());
			Assert.True(go);
		}

		[Fact]
		public void DontDestroyOnLoad_KeepsOneCopyAcrossReloads()
		{
			EngineHost.Reset();
			EngineHost.RegisterScene(0, "Menu", () =>
			{
				new GameObject("Music").AddComponent<RM_DontDestroyOnLoad>();
				new GameObject("Menu");
			});
			EngineHost.LoadScene(0);
			var kept = GameObject.Find("Music");

			EngineHost.LoadScene(0);
			EngineHost.RunFrames(1);
			var copies = Object.FindObjectsOfType<RM_DontDestroyOnLoad>();
			Assert.Single(copies);
			Assert.Same(kept, copies[0].gameObject);
			Assert.NotNull(GameObject.Find("Menu"));
		}

		[Fact]
		public void LoadLevel_DuringAFrameLoadsAtItsEnd_UnknownSceneIsRefused()
		{
			EngineHost.Reset();
			bool built = false, builtAtOnce = true;
			EngineHost.RegisterScene(0, "Loader", () => new GameObject("Loader"));
			EngineHost.RegisterScene(1, "Main", () => built = true);
			EngineHost.LoadScene(0);
			var runner = GameObject.Find("Loader").AddComponent<MonoBehaviour>();
			runner.StartCoroutine(MgCoroutineHelper.WaitThenCallback(1, () => { Application.LoadLevel(1); builtAtOnce = built; }));
			EngineHost.RunFrames(1);
			Assert.False(builtAtOnce);
			Assert.True(built);
			Assert.Equal(1, Application.loadedLevel);
			Assert.Equal(2, Application.levelCount);

			EngineHost.LoadScene(7);
			Assert.Equal(1, Application.loadedLevel);
			Assert.Contains(EngineHost.Log, l => l.StartsWith("Error: Scene '7'"));
		}

		[Fact]
		public void Instantiate_CopiesHierarchyAndRemapsInnerReferences()
		{
			EngineHost.Reset();
			var prefab = EngineHost.CreatePrefab("Prefabs/Tile");
			var child = new GameObject("Child");
			child.transform.parent = prefab.transform;
			child.transform.localPosition = new Vector3(1, 2, 3);
			var widget = prefab.AddComponent<BaseSelectedButtonWidget>();
			widget.waitFrameBeforeInit = 4;
			Assert.Null(GameObject.Find("Tile"));

			var copy = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Tile"), new Vector3(5, 0, 0), Quaternion.identity);
			Assert.Equal("Tile(Clone)", copy.name);
			Assert.Equal(4, copy.GetComponent<BaseSelectedButtonWidget>().waitFrameBeforeInit);
			Assert.Equal(new Vector3(6, 2, 3), copy.transform.Find("Child").position);
			Assert.NotSame(child, copy.transform.GetChild(0).gameObject);
			Assert.Same(copy, GameObject.Find("Tile(Clone)/Child").transform.parent.gameObject);
		}
	}
}
