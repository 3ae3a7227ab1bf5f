/*
 * Either copies the main camera's orthographic size and aspect ratio into FSM variables or, when
 * Get is false, writes OrthographicSize back to the camera. Aspect is only ever read.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("MainCamera")]
	[Tooltip("Get or set main camera params.")]
	public class RM_GetSetMainCameraParam : FsmStateAction
	{
		[Tooltip("Is true: get main camera params, else: set camera params (orthographic size only)." +
		"")]
		public FsmBool Get = true;
		
		[ActionSection("Params")]
		public FsmFloat OrthographicSize;
		public FsmFloat Aspect;
		public RM_GetSetMainCameraParam()
		{
			FsmFloat fsmFloat = new FsmFloat();
			fsmFloat.UseVariable = true;
			OrthographicSize = fsmFloat;
			fsmFloat = new FsmFloat();
			fsmFloat.UseVariable = true;
			Aspect = fsmFloat;
		}
		public override void OnEnter()
		{
			if(Get.Value)
			{
				OrthographicSize.Value = Camera.main.orthographicSize;
				Aspect.Value = Camera.main.aspect;
			}
			else 
			{
				// In set mode only the orthographic size is written, and Aspect is left as it is.
				Camera.main.orthographicSize = OrthographicSize.Value;
			}
			Finish();
		}
	}
}
