/*
 * Reads the alpha of the target MeshRenderer's material colour into a float variable, once on
 * entry. If there is no MeshRenderer or no _Color property, the variable keeps its old value.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class RZ_GetAlpha : FsmStateAction
    {
        public FsmOwnerDefault owner;
        public FsmFloat alpha;

        public override void OnEnter()
        {
            var go = Fsm.GetOwnerDefaultTarget(owner);

            var r = go.transform.GetComponent<MeshRenderer>();

            if (r != null && r.material.HasProperty("_Color"))
            {
                alpha.Value = r.material.color.a;
            }

            Finish();
        }

    }
}
