/*
 * Button widget for buying and unlocking level 4. A touch goes through the parental gate to
 * payForLevel on the current Android activity with "4", or opens the full-version store link and
 * closes the full-version view. MIBEBEXGetLevel4 applies the unlock in the scene and stores
 * Full4_Unchain as 4.
 */
using UnityEngine;
using FullInspector;

[DisallowMultipleComponent]
public class MillyLevel4Button : ButtonWidget {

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

	//跨平台交互 解锁完整版
	protected void MIBEBEXGetLevel4 ()
	{
		Debug.Log ("接收到安卓端解锁level4的请求");

		//激活level4菜单
		GameObject FULL_BUTTONS = GameObject.Find ("MENU/BUTTONS/Full4");
		FULL_BUTTONS.SetActive (true);

		// The level 4 buy button in the purchase form is hidden and the plain level button shown
		// instead.
		GameObject FULL_BUTTONS_HIDE = GameObject.Find ("MENU/MAPS/FREE_MAP/BUY_FROM/Form/buy_button4");
		FULL_BUTTONS_HIDE.SetActive (false);

		GameObject BUTTONS_HIDE = GameObject.Find ("MENU/MAPS/FREE_MAP/BUY_FROM/Form/button4");
		BUTTONS_HIDE.SetActive (true);

		//存储解锁版本
		PlayerPrefs.SetInt ("Full4_Unchain", 4);
		//打印解锁版本
		Debug.Log (PlayerPrefs.GetInt ("Full4_Unchain"));

		Debug.Log ("已解锁level4");

		// The event is sent only when broadcastDoTouchPMEvent is set in the inspector.
		if (broadcastDoTouchPMEvent)
			PlayMakerFSM.BroadcastEvent ("MG_GFV_BUTTON_DO_TOUCH");
	}

	protected override void DoTouch ()
	{
		Debug.Log ("Touch Button4");
		// Unlike GetFullVersionButton, this touch has no early return for levels already unlocked.
		if (widgetSettings.parentalGate) {
			// open IAP Pay Page
			AppState.Instance.parentalGateSvc.CreateUIView (pg => {
				//调用安卓充值接口
				Debug.Log ("unity端点击了level4按钮");
				AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
				AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject> ("currentActivity");
				// No PlayMaker event follows this payment call; the event is sent only in the
				// store-link branch.
				jo.Call ("payForLevel", "4");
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
