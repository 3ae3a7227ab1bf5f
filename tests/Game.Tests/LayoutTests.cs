/*
 * Checks how UI is placed on screens of different shapes in the simulated engine: anchors and
 * camera-size components, SpriteGUIWidget normalization, alignment and distribution, tiled
 * backgrounds, a horizontal swipe strip, and 2D shadows drawn per plane camera. MakeCamera resets
 * the engine, sets the screen and clears the cached aspect, and MakeSprite gives objects a flat
 * mesh of known size for bounds-based layout.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class LayoutTests
	{
		static Camera MakeCamera(int width, int height, float size)
		{
			EngineHost.Reset();
			EngineHost.SetScreen(width, height);
			// The aspect is cached, so it is reset once the new screen size is set.
			MgCommonUtils.ResetAspect();
			var go = new GameObject("Main Camera") { tag = "MainCamera" };
			var cam = go.AddComponent<Camera>();
			cam.orthographic = true;
			cam.orthographicSize = size;
			go.transform.position = new Vector3(0f, 0f, -10f);
			return cam;
		}

		// a flat quad of the given size, centred on its object
		static GameObject MakeSprite(string name, float w, float h, Transform parent = null)
		{
			var go = new GameObject(name);
			go.transform.parent = parent;
			// Two opposite corner vertices are enough to make the mesh bounds w × h around the
			// origin.
			go.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { new Vector3(-w / 2, -h / 2, 0f), new Vector3(w / 2, h / 2, 0f) } };
			go.AddComponent<MeshRenderer>();
			return go;
		}

		static void Near(float expected, float actual) { Assert.InRange(actual, expected - 0.01f, expected + 0.01f); }

		[Theory]
		[InlineData(1024, 768, 924f, 718f)]
		[InlineData(1280, 720, 1265.333f, 698f)]
		public void AnchorWidget_PinsSpriteToTopRightCorner_WithOffsetOfTheAspect(int w, int h, float x, float y)
		{
			var cam = MakeCamera(w, h, 1f);
			cam.gameObject.AddComponent<CameraSizeToUIView>();
			var sprite = MakeSprite("Sprite", 200f, 100f);
			var anchor = sprite.AddComponent<AnchorWidget>();
			anchor.anchor = AnchorWidget.AnchorType.TopRight;
			anchor.offset[MageAppAspectRatio.Aspect16by9] = new Vector3(0f, -20f, 0f);
			EngineHost.RunFrames(3);

			// CameraSizeToUIView sets half-height 768 on both screens. At 4:3 the right edge is at
			// 1024, putting the sprite centre at 1024 − 100 = 924 and 768 − 50 = 718. At 16:9 the
			// half-width is 768 × 16/9 ≈ 1365.33, giving 1265.33, and the 16:9 offset lowers y by
			// 20 to 698.
			Near(768f, cam.orthographicSize);
			Near(x, sprite.transform.position.x);
			Near(y, sprite.transform.position.y);

			// a halved banner, first resized by the label placed below it, is resized once
			var banner = MakeSprite("Banner", 200f, 100f).AddComponent<AnchorWidget>();
			banner.anchor = AnchorWidget.AnchorType.TopLeft;
			banner.applyScaleCoef = true;
			banner.scaleCoef[MageAppAspectRatio.AspectOthers] = new Vector3(0.5f, 0.5f, 1f);
			banner.waitFrameToResize = 2;
			var label = MakeSprite("Label", 100f, 20f).AddComponent<AnchorWidget>();
			label.anchor = AnchorWidget.AnchorType.RelativeBottom;
			label.relativeWidget = banner.gameObject;
			EngineHost.RunFrames(3);
			Assert.Equal(new Vector3(0.5f, 0.5f, 1f), banner.transform.localScale);
			// Halved, the banner is 50 high, so its lower edge is 25 below its centre; the label's
			// half-height of 10 then puts its centre 35 below the banner's.
			Near(banner.transform.position.y - 35f, label.transform.position.y);
		}

		[Theory]
		[InlineData(1024, 768, 768f, 1f)]
		[InlineData(1280, 720, 681f, 0.88672f)]
		public void UIContainer_ScaledToTheCameraSize_AndFollowsIt(int w, int h, float size, float scale)
		{
			var cam = MakeCamera(w, h, 5f);
			cam.gameObject.AddComponent<CorrectCameraSizeAndPos>();
			var container = new GameObject("UIContainer");
			container.transform.parent = cam.transform;
			container.AddComponent<AdaptUIContainer>();
			EngineHost.RunFrames(2);

			// CorrectCameraSizeAndPos picks 768 at 4:3 and 681 at 16:9, and the container scales
			// by size / 768, so 681 / 768 ≈ 0.88672.
			Assert.Equal(size, cam.orthographicSize);
			Near(scale, container.transform.localScale.x);
			Assert.Equal(container.transform.localScale.x, container.transform.localScale.y);

			cam.orthographicSize = 384f;
			EngineHost.RunFrames(1);
			// The container follows later camera changes: 384 / 768 = 0.5 after one frame.
			Near(0.5f, container.transform.localScale.x);
		}

		[Theory]
		[InlineData(1024, 768, 384f, -320f, 256f)]
		[InlineData(1280, 720, 512f, -298.667f, 341.333f)]
		public void SpriteGUIWidget_PanelNormalizedToParentWidth_AlignedToBottomRight(int w, int h, float x, float y, float width)
		{
			var cam = MakeCamera(w, h, 384f);
			var rootGo = new GameObject("Root");
			rootGo.transform.parent = cam.transform;
			var root = rootGo.AddComponent<SpriteGUIWidget>();
			// The root spans the camera view: 768 high and 2 × 384 × aspect wide, which is 1024 at
			// 4:3.
			root.NonmeshBounds = new Bounds(Vector3.zero, new Vector3(2f * 384f * cam.aspect, 768f, 0f));
			SpriteGUIController.Instance.root_widget = root;

			var panelGo = new GameObject("Panel");
			panelGo.transform.parent = rootGo.transform;
			var panel = panelGo.AddComponent<SpriteGUIWidget>();
			panel.NonmeshBounds = new Bounds(Vector3.zero, new Vector3(100f, 50f, 0f));
			panel.NormalizationUnitX = SpriteGUIWidget.CoordinateUnits.Parent;
			panel.NormalizationFit = SpriteGUIWidget.FitRules.Width;
			panel.NormalizationScale = new Vector2(0.25f, 0.25f);
			panel.AlignmentX = SpriteGUIWidget.Alignments.End;
			panel.AlignmentY = SpriteGUIWidget.Alignments.Start;
			panel.UseOriginX = panel.UseOriginY = true;
			panel.Origin = new Vector2(1f, 0f);
			EngineHost.RunFrames(2);

			// Fitting width to 0.25 of the parent gives 256 (or 341.33), with height scaled alike
			// to 128 (or 170.67). End alignment in x and start alignment in y put the centre half
			// a size in from the right and bottom edges: 512 − 128 = 384 and −384 + 64 = −320.
			Near(x, panelGo.transform.localPosition.x);
			Near(y, panelGo.transform.localPosition.y);
			Near(width, panel.GetScaledBounds().size.x);

			// 10 mm up at 132 dpi
			panel.AlignmentUnitsY = SpriteGUIWidget.CoordinateUnits.Millimeter;
			panel.AlignmentOffset = new Vector2(0f, 10f);
			EngineHost.RunFrames(1);
			// 10 mm is 10 / 25.4 inches, and at 132 dpi that is ≈ 51.969 units up.
			Near(y + 51.969f, panelGo.transform.localPosition.y);
		}

		// a grid: a widget that distributes its rows along Y, each row distributing its own cells along X; the root
		// widget at the top of the hierarchy
		[Fact]
		public void SpriteGUIWidget_GridOfTwoByTwo_LaysOutTwoRowsOfTwo()
		{
			MakeCamera(1024, 768, 384f);
			var root = Widget("Root", null, 1024f, 768f, SpriteGUIWidget.DistributeAxes.None);
			SpriteGUIController.Instance.root_widget = root;
			var grid = Widget("Grid", root.transform, 200f, 200f, SpriteGUIWidget.DistributeAxes.Y);
			for (int r = 0; r < 2; r++)
			{
				var row = Widget("Row" + r, grid.transform, 200f, 100f, SpriteGUIWidget.DistributeAxes.X);
				for (int c = 0; c < 2; c++)
					Widget("Cell" + c, row.transform, 100f, 100f, SpriteGUIWidget.DistributeAxes.None);
			}
			EngineHost.RunFrames(2);

			for (int r = 0; r < 2; r++)
			{
				Transform row = grid.transform.GetChild(r);
				// Distributed from the start, the 100-high rows fill the 200-high grid from its
				// lower edge: rows at −50 and 50, with cells at −50 and 50.
				Assert.Equal(new Vector3(0f, 100f * r - 50f, 0f), row.localPosition);
				Assert.Equal(-50f, row.GetChild(0).localPosition.x);
				Assert.Equal(50f, row.GetChild(1).localPosition.x);
			}

			// the grid made taller: laid out again from the root
			grid.NonmeshBounds = new Bounds(Vector3.zero, new Vector3(200f, 400f, 0f));
			// Changing only the grid's bounds is enough for the next frame to lay it out again,
			// and the first row moves to −200 + 50 = −150.
			EngineHost.RunFrames(1);
			Assert.Equal(-150f, grid.transform.GetChild(0).localPosition.y);
		}

		static SpriteGUIWidget Widget(string name, Transform parent, float w, float h, SpriteGUIWidget.DistributeAxes axis)
		{
			var go = new GameObject(name);
			go.transform.parent = parent;
			var widget = go.AddComponent<SpriteGUIWidget>();
			widget.NonmeshBounds = new Bounds(Vector3.zero, new Vector3(w, h, 0f));
			widget.DistributeAxis = axis;
			widget.DistributeMode = SpriteGUIWidget.DistributeModes.Start;
			return widget;
		}

		[Fact]
		public void TileBuilder_FillsTheUIHeightWithTiles_AndDropsTheTemplate()
		{
			MakeCamera(1024, 768, 768f);
			var bg = new GameObject("Background");
			// Background is kept inactive until its template child exists, so TileBuilder starts
			// with the template already there.
			bg.SetActive(false);
			MakeSprite("tileItem", 512f, 256f, bg.transform);
			bg.AddComponent<TileBuilder>();
			bg.SetActive(true);
			EngineHost.RunFrames(1);

			// A camera of size 768 shows 1536 units, which is six tiles of 256. Their centres run
			// from 768 − 128 = 640 down to −640, and the template is not among the six children.
			Assert.Equal(6, bg.transform.childCount);
			Near(640f, bg.transform.GetChild(0).localPosition.y);
			Near(-640f, bg.transform.GetChild(5).localPosition.y);
			Assert.Equal("tileItem5", bg.transform.GetChild(5).name);
		}

		[Fact]
		public void HScrollProxyWidget_ShortPushMovesTheStripByOneItem_SlowDragSnapsBack()
		{
			MakeCamera(1024, 768, 384f);
			var strip = new GameObject("Strip");
			strip.SetActive(false);
			var scroll = strip.AddComponent<HScrollProxyWidget>();
			scroll.settings = new HScrollProxyWidget.HScrollSettings { moving = new HScrollProxyWidget.MovingData(), tapObjects = new HScrollProxyWidget.TapData() };
			strip.SetActive(true);
			EngineHost.RunFrames(2);

			// 100 pixels, the last step 20 (over thresholdShortPush)
			EngineHost.Drag(400f, 384f, 500f, 384f, 5);
			EngineHost.RunSeconds(1.5f);
			// The short push moves the strip one item, to x 600, which CurrentItemByPos maps to
			// item 1.
			Assert.Equal(600f, strip.transform.localPosition.x);
			Assert.Equal(1, scroll.CurrentItemByPos(strip.transform.localPosition.x));

			// 100 pixels back in steps of 10: back to the nearest item
			EngineHost.Drag(500f, 384f, 400f, 384f, 10);
			EngineHost.RunFrames(11);
			// While dragging, the strip follows the finger 100 back to 500; released slowly, it
			// returns to the nearest item at 600.
			Near(500f, strip.transform.localPosition.x);
			EngineHost.RunSeconds(1.5f);
			Assert.Equal(600f, strip.transform.localPosition.x);

			// the strip switched off in the middle of a move takes pushes again once back on
			scroll.MoveItems(1);
			EngineHost.RunFrames(2);
			// The strip is toggled off and on in the middle of MoveItems, and the next push still
			// takes it back to item 0 at x 0.
			strip.SetActive(false);
			strip.SetActive(true);
			EngineHost.Drag(500f, 384f, 400f, 384f, 5);
			EngineHost.RunSeconds(1.5f);
			Assert.Equal(0f, strip.transform.localPosition.x);
		}

		// records where the caster is while its camera renders
		class Seer : MonoBehaviour
		{
			/// <summary>
			/// The list is static, so entries build up across frames and theory rows; the test
			/// clears it before the frame it measures.
			/// </summary>
			public static readonly List<(string cam, Vector3 pos, Vector3 scale)> seen = new List<(string, Vector3, Vector3)>();
			public Transform caster;
			void OnPreRender() { seen.Add((name, caster.position, caster.localScale)); }
		}

		// without a light the shadow shifts by ShadowShifting x distance; a light at z -20 casts on the plane at z 10
		// (30 away) from 25 away: the shadow grows by 30/25; filtering or not
		[Theory]
		[InlineData(true, false, 15f, 5f, 1f)]
		[InlineData(true, true, 12f, 0f, 1.2f)]
		[InlineData(false, false, 15f, 5f, 1f)]
		public void Shadow2DCaster_ShadowPlacedOnItsPlane_WhileThePlaneCameraRenders(bool filter, bool light, float x, float y, float scale)
		{
			var main = MakeCamera(1024, 768, 384f);
			var manager = new GameObject("Shadows").AddComponent<Shadow2DManager>();
			manager.AsFilter = filter;
			if (filter)
				manager.AlphaClearShader = Shader.Find("AlphaClear");
			if (light)
			{
				manager.LightObject = new GameObject("Light").transform;
				manager.LightObject.position = new Vector3(0f, 0f, -20f);
			}
			var caster = MakeSprite("Caster", 100f, 100f).AddComponent<Shadow2DCaster>();
			caster.transform.position = new Vector3(10f, 0f, 5f);
			caster.DistanceToPlane = 5f;
			var planes = new List<Shadow2DPlane>();
			foreach (float z in new[] { 10f, 20f })
			{
				var plane = new GameObject("Plane").AddComponent<Shadow2DPlane>();
				plane.transform.position = new Vector3(0f, 0f, z);
				plane.cam = new GameObject("Cam" + z).AddComponent<Camera>();
				plane.cam.gameObject.AddComponent<Seer>().caster = caster.transform;
				planes.Add(plane);
			}
			main.gameObject.AddComponent<Seer>().caster = caster.transform;
			// The caster is 5 above its plane. Without a light its shadow moves 5 in x and y to
			// (15, 5). With the light at z −20, the caster is 25 away and the plane 30 away, so x
			// and scale grow by 30/25: 10 × 1.2 = 12.
			caster.ShadowPlane = planes[0];
			// Depth −1 makes Cam20 render before Cam10 and the main camera.
			planes[1].cam.depth = -1f;
			EngineHost.RunFrames(2);
			// Two warm-up frames run first, then the list is cleared so that only the renders of
			// one frame are checked.
			Seer.seen.Clear();
			EngineHost.RunFrames(1);

			Assert.Equal(new Vector3(0f, 0f, 10f), planes[0].cam.transform.position);
			// in depth order; for its plane's camera the caster is moved onto the plane, flattened
			Assert.Equal(new[] { "Cam20", "Cam10", "Main Camera" }, Seer.seen.Select(s => s.cam));
			// Entry 1 is Cam10, the camera of the caster's plane; only during that render is the
			// caster moved onto z 10 and flattened to z scale 0.
			var (_, pos, seenScale) = Seer.seen[1];
			Near(x, pos.x);
			Near(y, pos.y);
			Near(10f, pos.z);
			Near(scale, seenScale.x);
			Assert.Equal(0f, seenScale.z);
			foreach (int i in new[] { 0, 2 })
				Assert.Equal((new Vector3(10f, 0f, 5f), Vector3.one), (Seer.seen[i].pos, Seer.seen[i].scale));
			Assert.Equal((new Vector3(10f, 0f, 5f), Vector3.one), (caster.transform.position, caster.transform.localScale));
			if (!filter)
				return;
			var clearer = Object.FindObjectOfType<Shadow2DAlphaClearer>();
			// With filtering on, the scene holds a Shadow2DAlphaClearer whose material colour is
			// fully transparent.
			Assert.Equal(Color.clear, clearer.AlphaClearMaterial.color);

			// no plane in view: the main camera draws the whole scene again, cleared as before
			foreach (var plane in planes)
				plane.gameObject.SetActive(false);
			EngineHost.RunFrames(1);
			// With both planes inactive, the main camera has far clip 1000 and skybox clearing.
			Assert.Equal((1000f, CameraClearFlags.Skybox), (main.farClipPlane, main.clearFlags));
		}
	}
}
