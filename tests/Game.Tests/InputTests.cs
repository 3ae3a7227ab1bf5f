/*
 * Checks touch input over buttons and widgets: InputMT turns screen presses into the Down,
 * UpAsButton and Exit messages that Recorder collects. ButtonWidget scales while pressed and runs
 * DoTouch only on a completed tap. Mesh-collider hits and group filtering are checked directly.
 * MakeScene resets the engine and the shared button touch state before each input case.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class InputTests
	{
		public class CountingButton : ButtonWidget
		{
			public int touches;
			protected override void DoTouch() { touches++; }
		}

		public class Recorder : MonoBehaviour
		{
			public List<string> got = new List<string>();
			void OnMouseDownMT() { got.Add("Down"); }
			void OnMouseUpAsButtonMT() { got.Add("UpAsButton"); }
			void OnMouseExitMT() { got.Add("Exit"); }
		}

		// 1024 x 768 screen, one world unit a pixel: the button at world (200, 100) is at screen (712, 484)
		static CountingButton MakeScene()
		{
			EngineHost.Reset();
			ButtonWidget.ResetTouchInProcess();
			var camGo = new GameObject("Main Camera") { tag = "MainCamera" };
			var cam = camGo.AddComponent<Camera>();
			cam.orthographic = true;
			cam.orthographicSize = 384f;
			camGo.transform.position = new Vector3(0f, 0f, -10f);
			new GameObject("InputMT").AddComponent<InputMT>();

			var go = new GameObject("Button");
			// The object stays inactive until the collider, the button and its settings are in
			// place, so the button is enabled with them already set.
			go.SetActive(false);
			go.transform.position = new Vector3(200f, 100f, 0f);
			go.AddComponent<BoxCollider>().size = new Vector3(100f, 100f, 1f);
			var button = go.AddComponent<CountingButton>();
			button.widgetSettings = new ButtonWidget.ButtonWidgetSettings { touchEffect = new TouchEffectParameters(), parentalGate = false, isAudioEffect = false };
			go.AddComponent<Recorder>();
			go.SetActive(true);
			EngineHost.RunFrames(2);
			return button;
		}

		[Fact]
		public void TapOnButtonCollider_SendsDownThenUpAsButton_AndRunsDoTouch()
		{
			var button = MakeScene();
			EngineHost.Press(712f, 484f);
			EngineHost.RunFrames(3);
			// While the press is held, the touch effect scales the button to 1.01.
			Assert.Equal(new Vector3(1.01f, 1.01f, 1f), button.transform.localScale);
			EngineHost.Release(712f, 484f);
			EngineHost.RunSeconds(0.5f);

			Assert.Equal(new[] { "Down", "UpAsButton" }, button.GetComponent<Recorder>().got);
			Assert.Equal(1, button.touches);
		}

		[Fact]
		public void ReleaseOffTheCollider_CancelsTheTap()
		{
			var button = MakeScene();
			// The drag starts on the button and ends at (100, 100), far outside its 100×100
			// collider, so the release gives Exit instead of UpAsButton and the scale returns to
			// one.
			EngineHost.Drag(712f, 484f, 100f, 100f, 2);
			EngineHost.RunSeconds(0.5f);

			Assert.Equal(new[] { "Down", "Exit" }, button.GetComponent<Recorder>().got);
			Assert.Equal(0, button.touches);
			Assert.Equal(Vector3.one, button.transform.localScale);
		}

		[Fact]
		public void DisabledButton_CannotBeHit()
		{
			var button = MakeScene();
			button.widgetSettings.canExecute = false;
			EngineHost.Click(712f, 484f);
			EngineHost.RunSeconds(0.5f);

			// With canExecute false the press reaches the object with no message at all, not even
			// Down.
			Assert.Empty(button.GetComponent<Recorder>().got);
		}

		// a widget moved and scaled away from the origin is hit through its mesh collider where it stands
		[Fact]
		public void SpriteGUIWidget_DetectCollision_HitsItsMeshColliderInTheWorld()
		{
			EngineHost.Reset();
			var go = new GameObject("Widget");
			go.transform.position = new Vector3(200f, 100f, 0f);
			go.transform.localScale = new Vector3(2f, 2f, 1f);
			go.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { new Vector3(-50f, -50f, 0f), new Vector3(50f, 50f, 0f) } };
			go.AddComponent<MeshCollider>();
			var widget = go.AddComponent<SpriteGUIWidget>();
			widget.CollisionMode = SpriteGUIWidget.CollisionModes.Geometry;

			// The mesh spans ±50, doubled by the scale and centred at (200, 100), so it covers
			// world x 100..300 and y 0..200, and a ray at (280, 20) hits it.
			Assert.True(widget.DetectCollision(new Ray(new Vector3(280f, 20f, -10f), Vector3.forward), 100f));
		}

		[Fact]
		public void GameObjectGroup_CanPass_FiltersByLayerMaskTagAndName()
		{
			EngineHost.Reset();
			var group = new GameObject("Group").AddComponent<GameObjectGroup>();
			group.FilterLayers = 1 << 5;
			var ui = new GameObject("Icon") { layer = 5 };
			var other = new GameObject("Icon") { layer = 0 };

			// FilterLayers is a bit mask: 1 << 5 lets layer 5 pass and rejects layer 0.
			Assert.True(group.CanPass(ui));
			Assert.False(group.CanPass(other));

			group.FilterName = "Ico";
			// The name filter "Ico" rejects "Icon", and FilterInverse then flips the outcome for
			// both objects.
			Assert.False(group.CanPass(ui));
			group.FilterInverse = true;
			Assert.True(group.CanPass(ui));
			Assert.True(group.CanPass(other));
		}
	}
}
