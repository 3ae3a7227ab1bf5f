/*
 * Sorts the main camera's width-to-height ratio into one of three labels, stores the label and
 * sends the matching event when one is assigned.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	public class RM_CheckAspect : FsmStateAction
	{
		public FsmEvent _16on9;
		public FsmEvent _4on3;
		public FsmEvent _3on2;
		public FsmString saveAspectName;
		
		public RM_CheckAspect()
		{
			FsmString fsmString = new FsmString();
			fsmString.UseVariable = true;
			saveAspectName = fsmString;
		}
		
		public override void OnEnter()
		{
			float aspect = Camera.main.aspect;
			// 16:9 is about 1.78 and lands here, as does anything wider. 3:2 is 1.5 and falls
			// between 1.49 and 1.55. 4:3 is about 1.33 and reaches the last branch.
			if( aspect >= 1.55f )
			{
				saveAspectName.Value = "16on9";
				if(_16on9 != null)
				{
					Fsm.Event(_16on9);
				}
			}
			else if( aspect >= 1.49f )
			{
				saveAspectName.Value = "3on2";
				if(_3on2 != null)
				{
					Fsm.Event(_3on2);
				}
			}
			else
			{
				saveAspectName.Value = "4on3";
				if(_4on3 != null)
				{
					Fsm.Event(_4on3);
				}
			}
			Finish();
		}
	}
}
