/*
 * Drives the example menu end to end through a simulated engine host. Each test rebuilds the Main
 * scene with Setup, then acts by clicking screen points, pressing keys or sending messages. It
 * checks the UI container's children, the AppState flags, PlayerPrefs and what the host recorded.
 * Every test calls Setup first, since it resets the host and ButtonWidget's touch state. Click
 * then lets 1.5 seconds pass so fades settle before the asserts. AppState.Instance,
 * AppSettings.Instance and PlayerPrefs are reached statically, which is why one test puts
 * ActiveAppType back in a finally block.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The menu's buttons of the example (example/UIPrefabs.cs), each from a click through InputMT at its point.
    public class ButtonsTests
    {
        /// <summary>
        /// Builds scene 1 and returns the UIContainer under the camera; tests count its children to
        /// see which views are open.
        /// </summary>
        static GameObject Setup()
        {
            // Clearing the host comes first so scenes, prefabs and screen size from an earlier
            // test are replaced, not added to.
            EngineHost.Reset();
            // Every click coordinate below is in this 1024x768 screen, so (512, 384) is its
            // center.
            EngineHost.SetScreen(1024, 768);
            // Touch state is reset through a static call, which the per-test host reset does not
            // reach.
            ButtonWidget.ResetTouchInProcess();
            // The menu's prefabs are registered before the scene builder below asks for them.
            UIPrefabs.Register();
            // The builder runs on each LoadScene(1), so a later reload in a test rebuilds the
            // whole menu.
            EngineHost.RegisterScene(1, "Main", () =>
            {
                // InputMT is made first; the clicks reach the buttons through it.
                new GameObject("InputMT").AddComponent<InputMT>();
                GameObject cam = new GameObject("Main Camera");
                cam.tag = "MainCamera";
                // The camera sits at z -10 and the container at local z 10 in front of it, which
                // puts the UI at world z 0.
                cam.transform.position = new Vector3(0f, 0f, -10f);
                cam.AddComponent<Camera>().orthographic = true;
                cam.AddComponent<CameraSizeToUIView>();
                GameObject ui = new GameObject("UIContainer");
                ui.transform.parent = cam.transform;
                ui.transform.localPosition = new Vector3(0f, 0f, 10f);
                ui.AddComponent<AdaptUIContainer>();
                UIPrefabs.BuildMenu();
            });
            EngineHost.LoadScene(1);
            // Two frames let the new objects run their first updates before anything is looked up.
            EngineHost.RunFrames(2);
            return GameObject.Find("Main Camera/UIContainer");
        }

        /// <summary>
        /// A full press and release at one screen point, then 1.5 seconds of game time so opened or
        /// closed views have settled.
        /// </summary>
        static void Click(float x, float y)
        {
            EngineHost.Click(x, y);
            EngineHost.RunSeconds(1.5f);
        }

        // the player answers the gate's question right, or presses "Close"
        static void AnswerGate(bool right)
        {
            // Takes the newest label ending with " = ?". For "7 x 8 = ?" the Replace leaves "7 x
            // 8", the Split on " x " gives 7 and 8, and "56" is pressed; any other format makes
            // int.Parse throw.
            string question = EngineHost.GuiLabels.Last(l => l.EndsWith(" = ?"));
            int[] ab = question.Replace(" = ?", "").Split(" x ").Select(int.Parse).ToArray();
            // A right answer presses the GUI button labelled with the product; a wrong one presses
            // "Close".
            EngineHost.PressGui(right ? (ab[0] * ab[1]).ToString() : "Close");
            EngineHost.RunFrames(2);
        }

        [Fact]
        public void OpenUIView_opens_its_view_and_CloseUIView_closes_it_by_tap_by_Escape_and_with_fading()
        {
            GameObject container = Setup();
            Click(100, 680);
            Assert.Equal(1, container.transform.childCount);
            Assert.True(AppState.Instance.IsShowUIView);
            // A tap at the screen center on the open view closes it.
            Click(512, 384);
            Assert.Equal(0, container.transform.childCount);
            Assert.False(AppState.Instance.IsShowUIView);

            Click(100, 680);
            Assert.Equal(1, container.transform.childCount);
            // Escape closes the view too, checked after one second.
            EngineHost.Key(KeyCode.Escape);
            EngineHost.RunSeconds(1f);
            Assert.Equal(0, container.transform.childCount);

            // with fading the screen comes back and the menu's buttons answer again
            Click(100, 680);
            // Fading is switched on in the open view's CloseUIView before its closing tap.
            container.GetComponentInChildren<CloseUIView>().fading = true;
            Click(512, 384);
            EngineHost.RunSeconds(0.5f);
            Assert.Equal(0, container.transform.childCount);
            Assert.False(AppState.Instance.IsShowUIView);
            // The extra click reopening a view shows the fade left the menu's input working.
            Click(100, 680);
            Assert.Equal(1, container.transform.childCount);
        }

        // pressbtn presses OpenUIView, which holds a SpriteGUIWidget, while the player's tap on InfoButton waits;
        // on InfoButton, which holds none, it does nothing
        [Fact]
        public void Scenario_pressbtn_presses_a_SpriteGUIWidget_button_and_the_players_tap_waits()
        {
            GameObject container = Setup();
            GameObject open = GameObject.Find("OpenUIView");
            open.AddComponent<SpriteGUIWidget>();
            // The scenario presses the SpriteGUIWidget button while the player's own tap below is
            // still in progress.
            ScenarioTests.Play(new[] { "pressbtn" + ScenarioTests.Obj(1), "wait 0.05", "pressbtn" + ScenarioTests.Obj(0) }, open, GameObject.Find("InfoButton"));
            EngineHost.RunFrames(3);
            // (360, 680) is the InfoButton, as in the language test.
            EngineHost.Click(360, 680); // pressed as the scenario presses OpenUIView, let go while the scenario holds the mouse
            EngineHost.RunSeconds(1.5f);
            // Only one view ends up in the container, and it is the info view.
            Assert.Equal("infoUIViewLite(Clone)", container.transform.GetChild(0).name);
            Assert.Equal(1, container.transform.childCount);
        }

        [Fact]
        public void OpenUIView_opens_the_plain_view_when_the_Lite_one_is_missing()
        {
            GameObject container = Setup();
            EngineHost.CreatePrefab("UI/PlainView");
            // Only UI/PlainView exists as a prefab, so the view has to come from that path itself.
            Object.FindObjectOfType<OpenUIView>().uriUIView = "UI/PlainView";
            Click(100, 680);
            Assert.Equal("PlainView(Clone)", container.transform.GetChild(0).name);
        }

        [Fact]
        public void ParentalGate_passed_lets_SupportButton_fade_and_open_its_view()
        {
            GameObject container = Setup();
            // Fading is set before the click so the gate's pass is followed by a fade.
            Object.FindObjectOfType<SupportButton>().fading = true;
            Click(230, 680);
            Assert.True(AppState.Instance.IsShowParentalGate);
            AnswerGate(true);
            Assert.False(AppState.Instance.IsShowParentalGate);
            // Right after the answer the fading view is up; 1.5 seconds later it is gone and the
            // help view is in place.
            Assert.True(AppState.Instance.IsShowFadingView);
            EngineHost.RunSeconds(1.5f);
            Assert.False(AppState.Instance.IsShowFadingView);
            Assert.Equal(new Vector3(-41f, 70f, -7f), container.transform.GetChild(0).localPosition);
            Assert.Equal(MageAppUIViewMode.HelpView, AppState.Instance.UIViewMode);
        }

        [Fact]
        public void ParentalGate_refused_cancels_the_view()
        {
            GameObject container = Setup();
            Click(230, 680);
            // Pressing "Close" refuses the gate; after a second neither the view nor the gate
            // controller is left.
            AnswerGate(false);
            EngineHost.RunSeconds(1f);
            Assert.Equal(0, container.transform.childCount);
            Assert.False(AppState.Instance.IsShowUIView);
            Assert.Null(Object.FindObjectOfType<BaseParentalGateController>());

            // a gate made under a parent stands just in front of it
            GameObject parent = new GameObject("Parent");
            parent.transform.position = new Vector3(200f, 100f, 0f);
            AppState.Instance.parentalGateSvc.CreateUIView2(m => { }, parent);
            // With the parent at (200, 100, 0), the gate takes its x and y and sits one unit
            // nearer the camera, at z -1.
            Assert.Equal(new Vector3(200f, 100f, -1f), Object.FindObjectOfType<BaseParentalGateController>().transform.position);
        }

        [Fact]
        public void ActiveUIView_shows_and_hides_its_object()
        {
            Setup();
            // The panel is taken before the clicks because it stays in the scene and is only
            // switched active and inactive.
            GameObject panel = Object.FindObjectOfType<ActiveUIView>().UIView;
            Click(490, 680);
            Assert.True(panel.activeSelf);
            Click(620, 680);
            Assert.False(panel.activeSelf);
            Assert.False(AppState.Instance.IsShowUIView);
        }

        [Fact]
        public void InfoButton_opens_the_info_view_of_the_current_language()
        {
            GameObject container = Setup();
            EngineHost.CreatePrefab("UI/InfoEn");
            EngineHost.CreatePrefab("UI/InfoRu");
            // With the language set to ru and a path given for each language, the ru entry is
            // expected to be opened.
            AppState.Instance.CurrentLang = MageAppUILang.ru;
            Object.FindObjectOfType<InfoButton>().infoSettings.UriPrefabs = new Dictionary<MageAppUILang, string> { { MageAppUILang.en, "UI/InfoEn" }, { MageAppUILang.ru, "UI/InfoRu" } };

            Click(360, 680);
            Assert.Equal("InfoRu", container.transform.GetChild(0).name);
        }

        [Fact]
        public void Url_buttons_open_their_urls_behind_the_gate()
        {
            Setup();
            // Three link buttons on the y 560 row, each behind the gate; OpenedUrls must list them
            // in click order.
            foreach (int x in new[] { 100, 230, 360 })
            {
                Click(x, 560);
                AnswerGate(true);
            }
            Assert.Equal(new[] { "http://kids.example/privacy", AppSettings.Instance.UI.UrlHome, "http://kids.example/" }, EngineHost.OpenedUrls);
        }

        [Fact]
        public void OpenAppLinkButton_opens_the_installed_app_else_its_store_page()
        {
            Setup();
            Click(490, 560);
            // With no app installed, the click opens the store page.
            Assert.Equal(new[] { "market://details?id=org.example.sibling.lite" }, EngineHost.OpenedUrls);
            EngineHost.SetInstalledApps("org.example.sibling.full");
            Click(490, 560);
            // Once the full app is reported installed, the same click launches it instead.
            Assert.Equal(new[] { "org.example.sibling.full" }, EngineHost.OpenedApps);
        }

        [Fact]
        public void AudioModeButton_switches_the_music_and_keeps_the_choice_in_a_new_scene()
        {
            Setup();
            AudioSource music = GameObject.Find("_fvtAuto_MenuMusic").GetComponent<AudioSource>();
            // One second lets the menu music start before it is switched off.
            EngineHost.RunSeconds(1f);
            Click(750, 680);
            Assert.False(music.isPlaying);
            // The default passed to GetInt is 1, so reading 0 proves the choice was written.
            Assert.Equal(0, PlayerPrefs.GetInt("menu_music", 1));

            // The reload rebuilds the button, but the same music source is expected to be playing
            // after the next click.
            EngineHost.LoadScene(1);
            EngineHost.RunFrames(2);
            AudioModeButton button = Object.FindObjectOfType<AudioModeButton>();
            // The rebuilt button shows its off texture, taken from the saved choice.
            Assert.Equal(button.off, button.GetComponent<Renderer>().material.mainTexture);
            Click(750, 680);
            Assert.True(music.isPlaying);
            // Here the default is 0, so reading 1 proves the switch back was saved.
            Assert.Equal(1, PlayerPrefs.GetInt("menu_music", 0));
        }

        [Fact]
        public void Purchase_buttons_ask_the_activity_behind_the_gate_and_stay_locked()
        {
            Setup();
            // Five purchase buttons on the y 200 row, each answered at the gate.
            foreach (int x in new[] { 100, 230, 360, 490, 620 })
            {
                Click(x, 200);
                AnswerGate(true);
            }
            EngineHost.RunSeconds(2f);
            string activity = "com.unity3d.player.UnityPlayer.currentActivity.";
            // The activity prefix is cut off, so the calls compare as method names in click order.
            Assert.Equal(new[] { "payForLevel()", "payForLevel2()", "payForLevel(3)", "payForLevel(4)", "payForLevel(5)" },
                EngineHost.AndroidCalls.Where(c => c.StartsWith(activity)).Select(c => c.Substring(activity.Length)));
            // The calls alone unlock nothing: every unlock key stays 0 and the app stays Lite.
            foreach (string key in new[] { "Full_Unchain", "Full2_Unchain", "Full3_Unchain", "Full4_Unchain", "Full5_Unchain" })
                Assert.Equal(0, PlayerPrefs.GetInt(key));
            Assert.Equal(MageAppType.Lite, AppSettings.Instance.appInfo.ActiveAppType);
        }

        [Fact]
        public void Main_scene_loaded_with_level_4_bought_shows_it_and_hides_its_buy_button()
        {
            Setup();
            // The value 4 matches what PayBack("4") writes in the unlock test.
            PlayerPrefs.SetInt("Full4_Unchain", 4);
            EngineHost.LoadScene(1);
            EngineHost.RunFrames(2);
            Transform form = GameObject.Find("MENU/MAPS/FREE_MAP/BUY_FROM/Form").transform;
            Assert.NotNull(GameObject.Find("MENU/BUTTONS/Full4"));
            Assert.False(form.Find("buy_button4").gameObject.activeSelf);
            Assert.True(form.Find("button4").gameObject.activeSelf);
            // The log must not contain an exception raised while the menu loads with level 4
            // bought.
            Assert.DoesNotContain(EngineHost.Log, l => l.StartsWith("Exception"));
        }

        [Fact]
        public void Unlock_callbacks_called_by_the_test_unlock()
        {
            Setup();
            GameObject menu = GameObject.Find("MENU");
            // The unlock callbacks are reached by message name, as a purchase result would call
            // them.
            Object.FindObjectOfType<MillyLevel3Button>().SendMessage("MIBEBEXGetLevel3");
            new GameObject("PayResult").AddComponent<PayResult>().PayBack("4");
            Assert.Equal(3, PlayerPrefs.GetInt("Full3_Unchain"));
            Assert.Equal(4, PlayerPrefs.GetInt("Full4_Unchain"));
            // The full unlock switches the shared app type to Full; the finally block puts Lite
            // back for the other tests.
            try
            {
                Object.FindObjectOfType<GetFullVersionButton>().SendMessage("MIBEBEXGetFullVersion");
                Assert.Equal(10, PlayerPrefs.GetInt("Full_Unchain"));
                Assert.Equal(MageAppType.Full, AppSettings.Instance.appInfo.ActiveAppType);
                Assert.False(menu.transform.Find("BUTTONS/Free").gameObject.activeSelf);
            }
            finally
            {
                AppSettings.Instance.appInfo.ActiveAppType = MageAppType.Lite;
            }
        }

        [Fact]
        public void GetCrossPromotionButton_asks_the_activity_to_exit()
        {
            Setup();
            Click(620, 560);
            Assert.Contains("com.unity3d.player.UnityPlayer.currentActivity.exitGame()", EngineHost.AndroidCalls);
            Assert.True(EngineHost.QuitRequested);
        }

        [Fact]
        public void GFVController_opens_on_its_event_and_GFVCloseView_closes_it()
        {
            GameObject container = Setup();
            GameObject close = new GameObject("Close");
            close.transform.parent = EngineHost.CreatePrefab("UI/GetFullVersionUIView").transform;
            // A box collider on the close object gives the later click something to hit.
            close.AddComponent<BoxCollider>().size = new Vector3(100f, 100f, 1f);
            close.AddComponent<GFVCloseView>();

            // Broadcasting the event with the container opens the buy-full-version view inside it.
            Messenger.Broadcast(AppState.EventTypes.gfvCreateUIView, container);
            Assert.True(AppState.Instance.IsShowBuyFullVersion);
            Assert.Equal(1, container.transform.childCount);
            Click(512, 384);
            Assert.Equal(0, container.transform.childCount);
            Assert.False(AppState.Instance.IsShowUIView);
        }

        [Fact]
        public void BaseSelectedButtonWidget_tints_while_pressed()
        {
            Setup();
            Renderer renderer = Object.FindObjectOfType<BaseSelectedButtonWidget>().GetComponent<Renderer>();
            // Press without release, so the three frames show the tint while the button is held.
            EngineHost.Press(880, 680);
            EngineHost.RunFrames(3);
            Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1f), renderer.material.color);
            EngineHost.Release(880, 680);
            EngineHost.RunFrames(3);
            // After release the color returns to white.
            Assert.Equal(Color.white, renderer.material.color);
        }
    }
}
