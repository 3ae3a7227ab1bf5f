/*
 * Checks core runtime helpers in the simulated engine: an auto-created singleton that outlives
 * scene loads, a duplicate singleton destroying itself, coroutine waits by seconds and by frames,
 * a speed-based mover, and a marker that keeps one object across reloads. Each case starts from
 * EngineHost.Reset, so scenes, objects and the clock do not carry over between cases.
 */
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

			// With no controller in the scene, reading Instance creates one on a new object named
			// with the _auto_ prefix, and the next read returns that same component.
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
		public void SingletonInScene_DuplicateDestroysItself()
		{
			EngineHost.Reset();
			var first = new GameObject("A").AddComponent<MgScreenFaderController>();
			var second = new GameObject("B").AddComponent<MgScreenFaderController>();
			// One frame lets the second component find Instance already held by the first and
			// destroy itself; Assert.False passes because a destroyed Unity object compares false.
			EngineHost.RunFrames(1);
			Assert.Same(first, MgScreenFaderController.Instance);
			Assert.False(second);
		}

		[Fact]
		public void WaitThenCallback_BySecondsAndByFrames()
		{
			EngineHost.Reset();
			var runner = new GameObject("Runner").AddComponent<MonoBehaviour>();
			int bySeconds = 0, byFrames = 0;
			runner.StartCoroutine(MgCoroutineHelper.WaitThenCallback(0.5f, () => bySeconds++));
			runner.StartCoroutine(MgCoroutineHelper.WaitThenCallback(2, () => byFrames++));

			// Each frame advances 0.125 s, so the two-frame wait fires on the second frame and the
			// 0.5 s wait on the fourth (4 × 0.125 = 0.5).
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

			// At speed 2 with 0.5 s frames the mover covers 1 unit a frame, so two frames take it
			// from world x 10 to 12, which is local 2 under the parent.
			EngineHost.RunFrames(2, 0.5f);
			Assert.Equal(12f, go.transform.position.x, 4);
			Assert.Equal(2f, go.transform.localPosition.x, 4);
			// A third full step would reach 13, so the mover stops exactly on the world
			// destination 12.5 and removes its component while the object stays alive.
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

			// Reloading the scene builds a second Music object; after one frame only the copy kept
			// from the first load remains, and the scene's own Menu is rebuilt.
			EngineHost.LoadScene(0);
			EngineHost.RunFrames(1);
			var copies = Object.FindObjectsOfType<RM_DontDestroyOnLoad>();
			Assert.Single(copies);
			Assert.Same(kept, copies[0].gameObject);
			Assert.NotNull(GameObject.Find("Menu"));
		}
	}
}
