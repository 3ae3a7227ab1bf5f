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

		public FsmBool X = true;
		public FsmBool Y = true;
		public FsmBool Z = true;
		
		private GameObject go;
        private GameObject go1;
		private Vector3 pos;
        private Vector3 pos1;

		//初始化
		public override void OnEnter()
        {
			go = Fsm.GetOwnerDefaultTarget(gameObject);
            go1 = ParentGO.Value;
            pos = go.transform.position;
            float MinDistance = 99999;
            for (int ii = 0; ii < go1.transform.childCount;ii++ )
            {
                GameObject subgo = go1.transform.GetChild(ii).gameObject;
                pos1 = subgo.transform.position;
                float x = pos1.x - pos.x;
                float y = pos1.y - pos.y;
                float z = pos1.z - pos.z;

                if (!X.Value) x = 0;
                if (!Y.Value) y = 0;
                if (!Z.Value) z = 0;

                float disShort = Mathf.Sqrt(x * x + y * y + z * z);

                if (disShort < MinDistance)
                {
                    StoreGO.Value = subgo;
                    MinDistance = disShort;
                }
            }

            Finish();
		}
	}
}
