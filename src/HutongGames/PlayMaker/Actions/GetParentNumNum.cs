/*
 * Walks up the transform hierarchy from the target by a set number of levels and stores the
 * ancestor it reaches, once on entry. The result variable also serves as the walking cursor, so it
 * is rewritten at each step.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Velverel/FunnyFoods2+")]
    public class GetParentNumNum : FsmStateAction
    {
        [Tooltip("The GameObject to search.")]
        [RequiredField]
        public FsmOwnerDefault gameObject;
        [RequiredField]
        [Tooltip("The index of the parent to find.")]
        public FsmInt parentLevel;
        [Tooltip("Store the parent in a GameObject variable.")]
        [UIHint(UIHint.Variable)]
        [RequiredField]
        public FsmGameObject storeResult;

        public override void OnEnter()
        {
            storeResult.Value = DoGetParentNum(Fsm.GetOwnerDefaultTarget(gameObject));

            Finish();
        }

        private GameObject DoGetParentNum(GameObject go)
        {
            if (go != null)
            {
                storeResult.Value = go.transform.parent == null ? null : go.transform.parent.gameObject;
            }
            else
            {
                storeResult.Value = null;
            }

            // The first step up happens above, so this loop runs parentLevel minus one more times.
            // A level of 3 moves to the parent and then up twice more, to the great-grandparent. A
            // level of 1 or less returns the direct parent. Past the root the result is null.
            for (int i = 0; i < parentLevel.Value - 1 && storeResult.Value != null; i++)
            {
                storeResult.Value = storeResult.Value.transform.parent == null ? null : storeResult.Value.transform.parent.gameObject;
            }

            return storeResult.Value;
        }
    }
}
