using System;
using UnityEngine;

// The UI prefabs that the menu's buttons open, the MENU hierarchy and the menu's buttons (main scene, 1024x768, camera tagged MainCamera).
// Click points (screen pixels, origin at the bottom left):
//   y=680: x=100 OpenUIView (info view), 230 SupportButton (about view, parental gate), 360 InfoButton (info view of the language),
//          490 ActiveUIView (shows the settings panel), 620 ActiveUIView (hides it), 750 AudioModeButton (music off/on),
//          880 BaseSelectedButtonWidget (tinted while pressed)
//   y=560: x=100 UriOpenButton, 230 UrlHomeButton, 360 ReviewButton (each behind the parental gate), 490 OpenAppLinkButton,
//          620 GetCrossPromotionButton (asks the activity to exit), 750 InfoButton (the cross-promotion list)
//   y=200: x=100 GetFullVersionButton, 230 MillyLevel2Button, 360 MillyLevel3Button, 490 MillyLevel4Button, 620 MillyLevel5Button
//          (each behind the parental gate, then asks the activity for the purchase)
//   512,384: the close button of an open view (key Escape closes it too).
//   960,704: the close button of the cross-promotion list (CrossPromotionPrefabs; key Escape closes it too).
// The parental gate logs "ParentalGate: A x B = ?": `gui <A*B>` passes it, another number or `gui Close` refuses.
public static class UIPrefabs
{
    public static void Register()
    {
        // the gate for English and Russian, and the one for the other languages
        EngineHost.CreatePrefab("UI/ParentalGateUIView").AddComponent<BaseParentalGateController>();
        EngineHost.CreatePrefab("UI/ParentalGateUIView_uni").AddComponent<BaseParentalGateController>();

        // this edition is Lite: OpenUIView and SupportButton load the Lite form of their view first
        View("UI/infoUIViewLite", Vector3.zero, MageAppUIViewMode.InfoView);
        View("UI/AboutMelrovikLite", new Vector3(41f, -70f, 0f), MageAppUIViewMode.HelpView);
        View("UI/InfoUIViewControl", Vector3.zero, MageAppUIViewMode.InfoView);

        // the project ships no sound for the buttons' click (AppSettings' UI.UriClick): a blank one
        EngineHost.RegisterResource("Sounds/click", EngineHost.MakeAudioClip("click", 0.2f));

        GameObject music = EngineHost.CreatePrefab("Audio/MenuMusic");
        AudioSource source = music.AddComponent<AudioSource>();
        source.clip = EngineHost.MakeAudioClip("menu_music", 60f);
        source.loop = true;
    }

    // a view with its close button; SupportButton puts its view at (-41, 70), so the button's offset brings it back to the centre
    static void View(string path, Vector3 closeOffset, MageAppUIViewMode mode)
    {
        GameObject view = EngineHost.CreatePrefab(path);
        GameObject close = new GameObject("Close");
        close.transform.parent = view.transform;
        close.transform.localPosition = closeOffset;
        close.AddComponent<BoxCollider>().size = new Vector3(200f, 200f, 1f);
        CloseUIView button = close.AddComponent<CloseUIView>();
        button.UIViewMode = mode;
        button.isHookEsc = true;
    }

    // The MENU hierarchy that MageAppUIEventProxy, GetFullVersionButton and MillyLevel2..5Button find with GameObject.Find,
    // which finds active objects only: the full map, the full menus, the legend and the plain level buttons are active,
    // drawn behind (one unit further from the camera) the free map, menu and buy buttons that an unlock hides; then the buttons.
    public static void BuildMenu()
    {
        GameObject menu = new GameObject("MENU");
        GameObject buttons = Child(menu, "BUTTONS", 0f);
        Child(buttons, "Free", 0f);
        Child(buttons, "Full", 1f);
        GameObject maps = Child(menu, "MAPS", 0f);
        GameObject freeMap = Child(maps, "FREE_MAP", 0f);
        GameObject form = Child(Child(freeMap, "BUY_FROM", 0f), "Form", 0f);
        Child(maps, "FULL_MAP", 1f);
        Child(Child(menu, "LEGEND", 0f), "CN", 1f);
        for (int level = 2; level <= 5; level++)
        {
            Child(buttons, "Full" + level, 1f);
            Child(form, "buy_button" + level, 0f);
            Child(form, "button" + level, 1f);
        }
        MageAppUIEventProxy proxy = menu.AddComponent<MageAppUIEventProxy>();
        proxy.gObject_FREE_MAP = freeMap;
        proxy.bonus = Child(menu, "BONUS", 0f);
        proxy.bonus.SetActive(false);

        BuildMenuButtons(menu.transform);
    }

    static GameObject Child(GameObject parent, string name, float behind)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        go.transform.localPosition = new Vector3(0f, 0f, behind);
        return go;
    }

    static void BuildMenuButtons(Transform menu)
    {
        Button<OpenUIView>(menu, 100, 680, b => { b.modeUIView = MageAppUIViewMode.InfoView; b.widgetSettings.parentalGate = false; });
        Button<SupportButton>(menu, 230, 680, b => b.modeUIView = MageAppUIViewMode.HelpView);
        Button<InfoButton>(menu, 360, 680, b => b.widgetSettings.parentalGate = false);

        GameObject panel = new GameObject("SettingsPanel");
        panel.transform.parent = menu;
        panel.SetActive(false);
        Button<ActiveUIView>(menu, 490, 680, b => { b.UIView = panel; b.modeUIView = MageAppUIViewMode.SettingsView; b.widgetSettings.parentalGate = false; });
        Button<ActiveUIView>(menu, 620, 680, b => { b.UIView = panel; b.modeUIView = MageAppUIViewMode.SettingsView; b.makeActive = false; b.widgetSettings.parentalGate = false; });

        Button<AudioModeButton>(menu, 750, 680, b =>
        {
            b.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Texture"));
            b.uriAudioObject = "Audio/MenuMusic";
            b.on = new Texture2D(2, 2) { name = "sound_on" };
            b.off = new Texture2D(2, 2) { name = "sound_off" };
        });

        GameObject selected = Place(menu, "BaseSelectedButtonWidget", 880, 680);
        selected.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Color"));
        selected.AddComponent<BaseSelectedButtonWidget>();
        selected.SetActive(true);

        Button<UriOpenButton>(menu, 100, 560, b => b.defaultUri = "http://kids.example/privacy");
        Button<UrlHomeButton>(menu, 230, 560, null);
        Button<ReviewButton>(menu, 360, 560, null);
        Button<OpenAppLinkButton>(menu, 490, 560, b => b.appKey = "sibling");
        Button<GetCrossPromotionButton>(menu, 620, 560, null);
        Button<InfoButton>(menu, 750, 560, b => { b.infoSettings.customInfoUIView = false; b.widgetSettings.parentalGate = false; });

        Button<GetFullVersionButton>(menu, 100, 200, b => b.bonus = menu.Find("BONUS").gameObject);
        Button<MillyLevel2Button>(menu, 230, 200, null);
        Button<MillyLevel3Button>(menu, 360, 200, null);
        Button<MillyLevel4Button>(menu, 490, 200, null);
        Button<MillyLevel5Button>(menu, 620, 200, null);
    }

    // the button is set up while inactive, so that its Awake sees the settings
    static T Button<T>(Transform menu, float x, float y, Action<T> setup) where T : ButtonWidget
    {
        GameObject go = Place(menu, typeof(T).Name, x, y);
        T button = go.AddComponent<T>();
        if (setup != null)
        {
            setup(button);
        }
        go.SetActive(true);
        return button;
    }

    // UI points a screen pixel, for the size that CameraSizeToUIView gives the orthographic camera in its Awake
    internal static float Unit()
    {
        return 2f * MgCommonUtils.CalcCamSizeToUIView(Camera.main) / Screen.height;
    }

    // an inactive object at the screen point, 5 units before the camera, with a collider 80 pixels wide; laid out in UI points
    static GameObject Place(Transform menu, string name, float x, float y)
    {
        Camera cam = Camera.main;
        float unit = Unit();
        GameObject go = new GameObject(name);
        go.SetActive(false);
        go.transform.parent = menu;
        go.transform.position = cam.transform.position + new Vector3((x - Screen.width / 2f) * unit, (y - Screen.height / 2f) * unit, 5f);
        go.AddComponent<BoxCollider>().size = new Vector3(80f * unit, 80f * unit, 1f);
        return go;
    }
}
