/*
 * Button widget for buying and unlocking level 2. A touch goes through the parental gate to
 * payForLevel2 on the current Android activity, or opens the full-version store link and closes
 * the full-version view. MIBEBEXGetLevel2 applies the unlock in the scene and records it in
 * PlayerPrefs.
 */
using UnityEngine;
using FullInspector;
using System;

[DisallowMultipleComponent]
public class MillyLevel2Button : ButtonWidget {

	[InspectorHeader("Переход в стор на полную версию приложения")]
	[InspectorMargin(16)]
	[InspectorCategory("Action")]
	public bool checkShowUIView = false;

	[InspectorTooltip("Если false то позволяет блокировать обработку Touch через AppState.Instance.lockWidgets")]
	[InspectorCategory("Action")]
	public bool ignoreLockWidget = false;

	[InspectorTooltip("Отпралять сообщение в PM: MG_GFV_BUTTON_DO_TOUCH")]
	[InspectorCategory("Action")]
	[InspectorShowIf("usingPlayMaker")]
	public bool broadcastDoTouchPMEvent = false;
	
	[InspectorCategory("Action")]
	public bool checkFullVersion = true;

	// 跨平台交互 解锁完整版
	private void MIBEBEXGetLevel2 ()
	{
		Debug.Log ("接收到安卓端解锁level2的请求");

		//激活level2菜单
		GameObject FULL_BUTTONS = GameObject.Find ("MENU/BUTTONS/Full2");
		FULL_BUTTONS.SetActive (true);

		// Inside the purchase form the buy button for level 2 is hidden and the plain level button
		// shown in its place.
		GameObject FULL_BUTTONS_HIDE = GameObject.Find ("MENU/MAPS/FREE_MAP/BUY_FROM/Form/buy_button2");
		FULL_BUTTONS_HIDE.SetActive (false);

		GameObject BUTTONS_HIDE = GameObject.Find ("MENU/MAPS/FREE_MAP/BUY_FROM/Form/button2");
		BUTTONS_HIDE.SetActive (true);

		//存储解锁版本
		PlayerPrefs.SetInt ("Full2_Unchain", 2);
		//打印解锁版本
		Debug.Log (PlayerPrefs.GetInt ("Full2_Unchain"));

		// This unlock sends no PlayMaker event, unlike the level 3 to 5 unlocks.
		Debug.Log ("已解锁level2");
	}

	protected override void DoTouch ()
	{
		Debug.Log ("Touch Button2");
		// Unlike GetFullVersionButton, this touch has no early return for levels already unlocked.
		if (widgetSettings.parentalGate) {
			// open IAP Pay Page
			AppState.Instance.parentalGateSvc.CreateUIView (pg => {
				//调用安卓充值接口
				Debug.Log ("unity端点击了level2按钮");
				// This calls a separate method, payForLevel2, with no argument; the PlayMaker
				// event follows inside the gate callback.
				AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
				AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject> ("currentActivity");
				jo.Call ("payForLevel2");

				if (broadcastDoTouchPMEvent)
					PlayMakerFSM.BroadcastEvent ("MG_GFV_BUTTON_DO_TOUCH");
			});

		}
		// ...so forward the touch to IAP
		else {
			Application.OpenURL (AppSettings.Instance.appInfo.GetFullVersionUri ());
			if (Messenger.eventTable.ContainsKey (AppState.EventTypes.gfvCloseUIView)) {
				Messenger.Broadcast (AppState.EventTypes.gfvCloseUIView);//关闭UIview
			}
			if (broadcastDoTouchPMEvent)
				PlayMakerFSM.BroadcastEvent ("MG_GFV_BUTTON_DO_TOUCH");
		}


	}


}
