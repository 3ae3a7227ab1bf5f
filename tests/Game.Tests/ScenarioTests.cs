/*
 * Drives ScenarioPlayer with scripts given as text lines and checks the results through global
 * variables, component state, logs and GUI labels. A line can carry a meta that selects one of the
 * objects passed with the script. Fresh clears the engine and the static scenario state
 * (variables, sync sound, macros, logs), because those statics outlive each test. Play only
 * attaches a player with its source, so the script runs only once the engine is stepped. Asserts
 * placed between RunSeconds calls fall before or after the script's waits.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ScenarioTests
	{
		/// <summary>
		/// Target for the send command, which records the argument that Ping received.
		/// </summary>
		class Pinged : MonoBehaviour
		{
			public string got;
			void Ping(string arg) { got = arg; }
		}

		static void Fresh()
		{
			EngineHost.Reset();
			ScenarioPlayer.global_vars.Clear();
			ScenarioPlayer.global_obj_vars.Clear();
			ScenarioPlayer.SyncTimeSound = null;
			ScenarioStages.Stage_Macro.macros.Clear();
			DebugGUI.logs.Clear();
		}

		internal static ScenarioPlayer Play(string[] lines, params Object[] objects)
		{
			var player = new GameObject("Scn").AddComponent<ScenarioPlayer>();
			player.source_code = new TextWithFields { lines = lines, objects = objects };
			return player;
		}

		// the meta that gives a line the scenario's object N
		internal static string Obj(int n) { return "\u0003&object=" + n + "\u0002"; }

		static string Var(string name) { return ScenarioPlayer.GetVar(name, null); }

		[Fact]
		public void VariablesAndBranches()
		{
			Fresh();
			Play(new[] {
				"[n] := 2 + 3 * 2",
				"[f] := 1.5 * 2",
				"[w] := hello",
				"[loc]$ := 7",
				"if [n] = 10",
				"\t[r1] := yes",
				"if [n] > 20",
				"\t[r2] := yes",
				"if [w] == hello",
				"\tif [loc] = 7",
				"\t\t[r3] := yes",
				"[raw] :== a + b",
			});
			EngineHost.RunFrames(1);

			// Precedence applies, so 2 + 3 * 2 is 10, and 1.5 * 2 is stored as "3". [r2] stays
			// unset because 10 > 20 fails. [r3] needs both the string compare and the tab-nested
			// if to pass. [loc]$ leaves no global of that name. ":==" stores the text a + b
			// without evaluating it.
			Assert.Equal("10", Var("[n]"));
			Assert.Equal("3", Var("[f]"));
			Assert.Equal("yes", Var("[r1]"));
			Assert.Null(Var("[r2]"));
			Assert.Equal("yes", Var("[r3]"));
			Assert.Null(Var("[loc]"));
			Assert.Equal("a + b", Var("[raw]"));
		}

		[Fact]
		public void WaitsThenShowsSendsAndHides()
		{
			Fresh();
			var box = new GameObject("Box");
			var renderer = box.AddComponent<MeshRenderer>();
			renderer.enabled = false;
			var pinged = box.AddComponent<Pinged>();
			Play(new[] { "wait 0.5", "show" + Obj(0), "send Ping hello" + Obj(0), "wait 0.5", "hide" + Obj(0) }, box);

			// At 0.25 s the first wait is still running, so nothing has been shown or sent. By
			// 0.75 s show and send have run. By 1.25 s the second wait has ended and hide has run.
			EngineHost.RunSeconds(0.25f);
			Assert.False(renderer.enabled);
			Assert.True(string.IsNullOrEmpty(pinged.got));
			EngineHost.RunSeconds(0.5f);
			Assert.True(renderer.enabled);
			Assert.Equal("hello", pinged.got);
			EngineHost.RunSeconds(0.5f);
			Assert.False(renderer.enabled);
		}

		[Fact]
		public void PlaysAnimationAndSoundAndWaitsForThem()
		{
			Fresh();
			new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
			EngineHost.RegisterResource("Sounds/Boing", EngineHost.MakeAudioClip("Boing", 0.5f));
			var actor = new GameObject("Actor");
			var animation = actor.AddComponent<Animation>();
			animation.playAutomatically = false;
			animation.AddClip(EngineHost.MakeAnimationClip("Jump", 0.5f), "Jump");
			Play(new[] { "anim Jump" + Obj(0), "[a] := 1", "sound Boing sync=1", "[s] := 1" }, actor);

			// anim holds the script until the 0.5 s clip ends, so [a] is unset at 0.25 s and set
			// at 0.75 s. sync=1 then holds it for the 0.5 s Boing, played from an Audio:Boing
			// child of the main camera, so [s] appears only by 1.25 s.
			EngineHost.RunSeconds(0.25f);
			Assert.True(animation.IsPlaying("Jump"));
			Assert.Null(Var("[a]"));
			EngineHost.RunSeconds(0.5f);
			Assert.False(animation.isPlaying);
			Assert.Equal("1", Var("[a]"));
			Assert.Null(Var("[s]"));
			Assert.True(Camera.main.transform.Find("Audio:Boing").GetComponent<AudioSource>().isPlaying);
			EngineHost.RunSeconds(0.5f);
			Assert.Equal("1", Var("[s]"));

			// Registering a Jump sound lets PlayWithSound find a sound named like the animation,
			// and its third argument, -1, appears as that source's pitch.
			EngineHost.RegisterResource("Sounds/Jump", EngineHost.MakeAudioClip("Jump", 0.5f));
			ScenarioUtils.PlayWithSound(actor, "Jump", -1);
			EngineHost.RunSeconds(0.5f);
			Assert.Equal(-1f, Camera.main.transform.Find("Audio:Jump").GetComponent<AudioSource>().pitch);
		}

		[Fact]
		public void EmptyIfFilterByLayerAndTimedSound()
		{
			Fresh();
			new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
			EngineHost.RegisterResource("Sounds/Boing", EngineHost.MakeAudioClip("Boing", 2f));
			var group = new GameObject("Group").AddComponent<GameObjectGroup>();
			var wet = new GameObject("Wet") { layer = LayerMask.NameToLayer("Water") }.AddComponent<MeshRenderer>();
			var dry = new GameObject("Dry").AddComponent<MeshRenderer>();
			foreach (var r in new[] { wet, dry })
			{
				r.transform.parent = group.transform;
				r.enabled = false;
			}
			// "if 1" has no indented lines, and the lines after it still run. The layer filter
			// narrows the group to Wet, so show enables only Wet. T=4 stretches the 2 s Boing to 4
			// s, giving pitch 2 / 4 = 0.5, and sync=1 keeps [s] unset at 3.5 s and sets it by 4.5
			// s.
			Play(new[] { "if 1", "filter layers=Water" + Obj(0), "show" + Obj(0), "sound Boing T=4 sync=1", "[s] := 1" }, group);

			EngineHost.RunSeconds(3.5f);
			Assert.True(wet.enabled);
			Assert.False(dry.enabled);
			Assert.Equal(0.5f, Camera.main.transform.Find("Audio:Boing").GetComponent<AudioSource>().pitch);
			Assert.Null(Var("[s]"));
			EngineHost.RunSeconds(1f);
			Assert.Equal("1", Var("[s]"));
		}

		[Fact]
		public void PlaysAnimatorStateAndWaitsForIt()
		{
			Fresh();
			var animator = new GameObject("Actor").AddComponent<Animator>();
			EngineHost.AddAnimatorState(animator, "Jump", EngineHost.MakeAnimationClip("Jump", 0.5f));
			Play(new[] { "anim Jump" + Obj(0), "[a] := 1" }, animator.gameObject);

			// At 0.45 s the 0.5 s state is still current and [a] is unset, and by 0.55 s the
			// script has moved on.
			EngineHost.RunSeconds(0.45f);
			Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Jump"));
			Assert.Null(Var("[a]"));
			EngineHost.RunSeconds(0.1f);
			Assert.Equal("1", Var("[a]"));
			// Fall is not a state of this animator, so the AnimBasic gets WrapMode.Default and a
			// wrap time of 0.
			AnimBasic missing = AnimBasic.Create(animator.gameObject, "Fall");
			Assert.Equal((WrapMode.Default, 0f), (missing.wrapMode, missing.WrapAnimTime()));
		}

		[Fact]
		public void MacroLabelAndTwoThreads()
		{
			Fresh();
			Play(new[] {
				"macro add [x] [y]",
				"\t[sum] := [x] + [y]",
				"add 2 3",
				"goto skip",
				"[skipped] := 1",
				"skip [after] := [sum]",
				"nested thread=side",
				"\twait 0.5",
				"\t[side] := 1",
				"wait 1",
				"[main] := 1",
			});

			// "add 2 3" binds [x] and [y] and sets [sum] to 5, and "goto skip" jumps to the line
			// labelled skip, passing over [skipped]. The nested block runs as its own thread,
			// side, so its 0.5 s wait runs beside the main 1 s wait: at 0.75 s only [side] is set,
			// and [main] follows by 1.25 s.
			EngineHost.RunSeconds(0.75f);
			Assert.Equal("5", Var("[after]"));
			Assert.Null(Var("[skipped]"));
			Assert.Equal("1", Var("[side]"));
			Assert.Null(Var("[main]"));
			EngineHost.RunSeconds(0.5f);
			Assert.Equal("1", Var("[main]"));
		}

		[Fact]
		public void ErrorStopsThreadAndOpensLogs()
		{
			Fresh();
			Play(new[] { "wait 0.1", "[a] := 1", "throw_error boom", "[b] := 1" });

			// throw_error ends the thread after [a] and before [b]. It also logs one error tagged
			// with the player object's name, Scn, and opens the logs window, whose labels show the
			// message.
			EngineHost.RunSeconds(0.5f);
			Assert.Equal("1", Var("[a]"));
			Assert.Null(Var("[b]"));
			var log = DebugGUI.logs.Single(l => l.isError);
			Assert.Contains("boom", log.logString);
			Assert.Equal("Scn", log.tag);
			Assert.True(DebugGUI.Instance.wndLogs.is_visible);
			Assert.Contains(EngineHost.GuiLabels, t => t.Contains("boom"));
		}

		[Fact]
		public void DebugGuiGestureOpensMenuThatLoadsLevel()
		{
			Fresh();
			int built = 0;
			EngineHost.RegisterScene(0, "Main", () => { new GameObject("Debug").AddComponent<DebugGUI>(); built++; });
			EngineHost.LoadScene(0);
			// Loading scene 0 builds it once, and the button pressed at the end builds it a second
			// time.
			EngineHost.RunFrames(2);
			Assert.False(DebugGUI.Instance.wndMain.is_visible);

			// Three clicks at x = 100, 300 and 105, each followed by three frames, open the main
			// debug window.
			foreach (var x in new[] { 100f, 300f, 105f })
			{
				EngineHost.Click(x, 100);
				EngineHost.RunFrames(3);
			}
			Assert.True(DebugGUI.Instance.wndMain.is_visible);
			Assert.Contains("Load level 0", EngineHost.GuiLabels);

			// the windows are drawn under the scale that > raises
			float scale = 0f;
			new GuiWindow("Probe", w => scale = GUI.matrix.m00).Show();
			EngineHost.RunFrames(1);
			float before = scale;
			EngineHost.PressGui(">");
			EngineHost.RunFrames(1);
			EngineHost.PressGui(">");
			EngineHost.RunFrames(2);
			// The two presses of > together scale the GUI matrix by 2^0.25, so a scale of 1
			// becomes about 1.1892.
			Assert.Equal(before * Mathf.Pow(2f, 0.25f), scale, 4);

			EngineHost.PressGui("Load level 0");
			EngineHost.RunFrames(3);
			// built reaches 2, once from LoadScene and once from the Load level 0 button.
			Assert.Equal(2, built);
		}

		[Fact]
		public void MgFpsShowsFrameRate()
		{
			Fresh();
			new GameObject("Fps").AddComponent<MgFps>();
			EngineHost.RunSeconds(0.5f);
			// After 0.5 s at the stepped frame rate, MgFps draws its rate with one decimal and two
			// leading spaces.
			Assert.Contains("  60.0 fps", EngineHost.GuiLabels);
		}
	}
}
