/*
 * On entering its state, scans the direct children of ParentGO and stores in StoreGO the one
 * nearest to the owner's world position. Axes switched off through X, Y and Z are left out of the
 * distance, and the action finishes in the same frame.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// 获取该GameObject的子物体距离位置中的最近的那个
    /// </summary>
	[ActionCategory("Monster_GameObject")]
	public class CaltavelGetNearestChild : FsmStateAction
	{	
		[RequiredField]
		public FsmOwnerDefault gameObject;
		public FsmGameObject ParentGO;
		public FsmGameObject StoreGO;

		/// <summary>
		/// Clearing a flag zeroes that axis difference; with Z false, for example, the distance is
		/// measured in the XY plane only.
		/// </summary>
		public FsmBool X = true;
		public FsmBool Y = true;
		public FsmBool Z = true;
		
		private GameObject go;
        private GameObject parentGo;
		private Vector3 pos;
        private Vector3 childPos;

		//初始化
		public override void OnEnter()
        {
			go = Fsm.GetOwnerDefaultTarget(gameObject);
            parentGo = ParentGO.Value;
            pos = go.transform.position;
            // Starting minimum: a child 99999 units or more away is never chosen, and with no
            // children StoreGO keeps whatever value it had before.
            float MinDistance = 99999;
            for (int ii = 0; ii < parentGo.transform.childCount;ii++ )
            {
                GameObject child = parentGo.transform.GetChild(ii).gameObject;
                childPos = child.transform.position;
                float x = childPos.x - pos.x;
                float y = childPos.y - pos.y;
                float z = childPos.z - pos.z;

                if (!X.Value) x = 0;
                if (!Y.Value) y = 0;
                if (!Z.Value) z = 0;

                // Example: a child offset by (3, 4, 12) with Z switched off gives sqrt(9 + 16) =
                // 5.
                float distance = Mathf.Sqrt(x * x + y * y + z * z);

                // Strict less-than means that on a tie the child with the lower index is kept.
                if (distance < MinDistance)
                {
                    StoreGO.Value = child;
                    MinDistance = distance;
                }
            }

            Finish();
		}
	}
}
