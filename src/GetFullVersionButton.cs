/*
 * Button widget that sells and applies the full version. A touch either goes through the parental
 * gate to a payment call on the current Android activity, or opens the full-version store link and
 * asks the full-version view to close. MIBEBEXGetFullVersion applies the unlock: it swaps the free
 * map and buttons for the full ones, stores Full_Unchain as 10, marks the app as Full and sends
 * the same close request.
 */
using UnityEngine;
using FullInspector;

[DisallowMultipleComponent]
public class GetFullVersionButton : ButtonWidget {

	[InspectorCategory("Action")]
	[InspectorMargin(16)]
	[InspectorHeader("Переход в стор на полную версию приложения")]
	public bool checkShowUIView = false;

	[InspectorTooltip("Если false то позволяет блокировать обработку Touch через AppState.Instance.lockWidgets")]
	[InspectorCategory("Action")]
	public bool ignoreLockWidget = false;

	[InspectorTooltip("Отпралять сообщение в PM: MG_GFV_BUTTON_DO_TOUCH")]
	[InspectorShowIf("usingPlayMaker")]
	[InspectorCategory("Action")]
	public bool broadcastDoTouchPMEvent = false;
	
	[InspectorCategory("Action")]
	public bool checkFullVersion = true;

	[InspectorCategory("Action")]
	public GameObject bonus;
	/// <summary>
	/// 跨平台交互 解锁完整版
	/// </summary>
	protected void MIBEBEXGetFullVersion ()
	{
		Debug.Log ("接收到安卓端解锁完整版的请求");
		//激活完整版地图
		GameObject FULL_MAP = GameObject.Find ("MENU/MAPS/FULL_MAP");
		FULL_MAP.SetActive (true);
		//隐藏免费版地图
		GameObject FREE_MAP = GameObject.Find ("FREE_MAP");
		FREE_MAP.SetActive (false);
		//激活完整版菜单
		GameObject FULL_BUTTONS = GameObject.Find ("MENU/BUTTONS/Full");
		FULL_BUTTONS.SetActive (true);
		//隐藏免费版菜单
		GameObject FREE_BUTTONS = GameObject.Find ("MENU/BUTTONS/Free");
		FREE_BUTTONS.SetActive (false);
		//激活完整版语言条
		GameObject USOFTREELANG = GameObject.Find ("MENU/LEGEND/CN");
		USOFTREELANG.SetActive (true);

		//购买完整版 消失BUY_FROM
		bonus.SetActive (true);
		//存储解锁版本
		PlayerPrefs.SetInt ("Full_Unchain", 10);
		//打印解锁版本
		Debug.Log (PlayerPrefs.GetInt ("Full_Unchain"));
		AppSettings.Instance.appInfo.ActiveAppType = MageAppType.Full;
		// GFVController.OnCloseUIView handles this event by waiting settings.timeWaitBeforeClose
		// before destroying the view; the check skips the broadcast when no listener is
		// registered.
		if (Messenger.eventTable.ContainsKey (AppState.EventTypes.gfvCloseUIView)) {
			Messenger.Broadcast (AppState.EventTypes.gfvCloseUIView);
		}


		Debug.Log ("已解锁全部游戏");
		Debug.Log ("BUY_FROM界面消失");

		if (broadcastDoTouchPMEvent)
			PlayMakerFSM.BroadcastEvent ("MG_GFV_BUTTON_DO_TOUCH");
	}

	protected override void DoTouch ()
	{
		// PlayerPrefs.GetInt returns 0 for a key never written, so on a fresh install this check
		// fails and the touch goes on. It returns early only when Full3, Full4 and Full5 hold 3, 4
		// and 5, as the level buttons store them, and an active MENU/BUTTONS object is found.
		if (PlayerPrefs.GetInt ("Full5_Unchain") == 5 && PlayerPrefs.GetInt ("Full4_Unchain") == 4 && PlayerPrefs.GetInt ("Full3_Unchain") == 3 && GameObject.Find ("MENU/BUTTONS")) {
			//点击时全幅已解锁则不再做点击反应,只适用于dotouch状态，nearclick不适用
			return;
		}

		if (widgetSettings.parentalGate) {
			// open IAP Pay Page
			AppState.Instance.parentalGateSvc.CreateUIView (pg => {
				//调用安卓充值接口
				Debug.Log ("unity端点击了完整版按钮");
				// Calls payForLevel with no argument on the current activity through the Unity
				// player class; the level buttons use the same pattern with other names or
				// arguments.
				AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
				AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject> ("currentActivity");
				jo.Call ("payForLevel");
			});

		}
		// ...so forward the touch to IAP
		else {
			// Without the gate, the store link opens directly and the view is asked to close at
			// once.
			Application.OpenURL (AppSettings.Instance.appInfo.GetFullVersionUri ());
			if (Messenger.eventTable.ContainsKey (AppState.EventTypes.gfvCloseUIView)) {
				Messenger.Broadcast (AppState.EventTypes.gfvCloseUIView);//关闭UIview
			}
			if (broadcastDoTouchPMEvent)
				PlayMakerFSM.BroadcastEvent ("MG_GFV_BUTTON_DO_TOUCH");
		}


	}


}
