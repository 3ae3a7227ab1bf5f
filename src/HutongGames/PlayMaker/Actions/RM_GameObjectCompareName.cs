/*
 * Compares the names of two game objects, stores the result and sends ifTrue or ifFalse. With
 * everyFrame set, it checks again each frame until the names match.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	public class RM_GameObjectCompareName : FsmStateAction
	{
		private GameObject o1;
		private GameObject o2;
		
		public FsmOwnerDefault object1;
		public FsmOwnerDefault object2;
		public FsmEvent ifFalse;
		public FsmEvent ifTrue;
		public FsmBool storeResult;
		public bool everyFrame;

		public RM_GameObjectCompareName()
		{
		}
		private void DoCompare()
		{
			// A match also finishes the action, which stops the per-frame checks; a mismatch keeps
			// the action running when everyFrame is set.
			if (o1.name == o2.name)
			{
				if (!storeResult.IsNone)
				{
					storeResult.Value = true;
				}
				Fsm.Event(ifTrue);
				Finish();
			}
			else
			{
				if (!storeResult.IsNone)
				{
					storeResult.Value = false;
				}
				Fsm.Event(ifFalse);
			}
		}
		public override void OnEnter()
		{
			// The targets are resolved once on entry, so OnUpdate keeps comparing these same two
			// objects.
			this.o1 = Fsm.GetOwnerDefaultTarget(this.object1);
			this.o2 = Fsm.GetOwnerDefaultTarget(this.object2);
			DoCompare();
			if (!this.everyFrame)
			{
				Finish();
			}
		}
		public override void OnUpdate()
		{
			DoCompare();
		}
	}
}
