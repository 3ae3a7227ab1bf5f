/*
 * Creates an instance of the BUY_FORM prefab from Resources and keeps a reference to it in
 * storeBuyForm. It can also place the instance under the target object, rename it and position it.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	public class RM_LoadBuyFormFromPrefab : FsmStateAction
	{
		private GameObject _parentObj;
		
		public FsmOwnerDefault parentObj;
		public FsmString newName;
		public FsmVector3 newPos;
		public Space space;
		public FsmGameObject storeBuyForm;

		public RM_LoadBuyFormFromPrefab()
		{
		}
		
		public override void OnEnter()
		{
			_parentObj = Fsm.GetOwnerDefaultTarget(parentObj);
			GameObject prefab = Resources.Load("Prefabs/BUY_FORM") as GameObject;
			storeBuyForm.Value = Object.Instantiate<GameObject>(prefab);
			//set parent
			if (_parentObj != null) { storeBuyForm.Value.transform.parent = _parentObj.transform; }
			//set name
			if (!newName.IsNone && newName.Value.Length > 0)
			{
				// An empty or unset newName falls back to "BUY_FORM" instead of the "(Clone)" name
				// that Instantiate gives.
				storeBuyForm.Value.name = newName.Value;
			}
			else
			{
				storeBuyForm.Value.name = "BUY_FORM";
			}
			//set position
			if (!newPos.IsNone)
			{
				// Parenting is done before this step, so Space.Self places the form relative to
				// its new parent; any other space uses world coordinates. An unset newPos keeps
				// the prefab's own position.
				if (space == Space.Self)
				{
					storeBuyForm.Value.transform.localPosition = newPos.Value;
				}
				else
				{
					storeBuyForm.Value.transform.position = newPos.Value;
				}
			}
			Finish();
		}
	}
}
