/*
 * Picks one of four animation names from anims and stores it in storeAnimName, using boolBottom
 * and boolRight to choose the index.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Monster_GameObject")]
	public class Pryatki_SetAnim : FsmStateAction
	{
		int animIndex;
		public FsmString[] anims;
		public FsmBool boolBottom;
		public FsmBool boolRight;
		public FsmString storeAnimName;

		public Pryatki_SetAnim()
		{
		}
		
		public override void OnEnter()
		{
			SetAnim();
			Finish();
		}
		
		public void SetAnim()
		{
			// When boolBottom is set, the side is re-rolled with even odds and written back into
			// boolRight; otherwise the current boolRight is kept. The index map is bottom-right 0,
			// bottom-left 1, not-bottom-right 2 and not-bottom-left 3.
			if(boolBottom.Value)
			{
				boolRight.Value = Random.value > 0.5f;

				if(boolRight.Value)
				{
					animIndex = 0;
				}
				else
				{
					animIndex = 1;
				}
			}
			else
			{
				if(boolRight.Value)
				{
					animIndex = 2;
				}
				else
				{
					animIndex = 3;
				}
			}
			// anims must hold at least four entries for every index to resolve.
			storeAnimName.Value = anims[animIndex].Value;
		}
	}
}
