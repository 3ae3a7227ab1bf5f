/*
 * Splits inputStr at the first place seporator occurs and stores either the part before it or the
 * part after it in outputStr. If seporator does not occur, the whole input is copied unchanged.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	public class RM_GetSubstringBeforeAfterSeporator : FsmStateAction
	{
		public FsmString inputStr;
		public FsmString outputStr;
		public FsmString seporator;
		public FsmBool before;
		
		public RM_GetSubstringBeforeAfterSeporator()
		{
			FsmString fsmString = new FsmString();
			fsmString.UseVariable = true;
			inputStr = fsmString;
			fsmString = new FsmString();
			fsmString.UseVariable = true;
			outputStr = fsmString;
			this.seporator = new FsmString();
			this.before = new FsmBool();
		}
		public override void OnEnter()
		{
			if (inputStr.Value.Contains(seporator.Value))
			{
				int seporatorIndex = inputStr.Value.IndexOf(seporator.Value, 0);
				if (before.Value)
				{
					outputStr.Value = inputStr.Value.Substring(0, seporatorIndex);
				}
				else
				{
					// The after-part starts just past the separator: "key::value" with "::" gives
					// "value", and with before set it gives "key".
					outputStr.Value = inputStr.Value.Substring(seporatorIndex + seporator.Value.Length);
				}
			}
			else
			{
				outputStr.Value = inputStr.Value;
			}
			Finish();
		}
	}
}
