/*
 * Stores a randomly chosen child of the target in a GameObject variable, once on entry. A null
 * target, or one with no children, leaves storeResult unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

namespace HutongGames.PlayMaker.Actions
{
    public class RZ_GetRandomChild : FsmStateAction
    {
        public FsmOwnerDefault gameObject;
        public FsmBool noRepeat;
        public FsmGameObject storeResult;

        GameObject tempGO;
        int index;
        /// <summary>
        /// Holds the indices already handed out. It lives on the action instance, so the list keeps
        /// growing across entries to the state until every child has been handed out; then it starts
        /// afresh.
        /// </summary>
        List<int> usedIndices = new List<int>();

        public override void OnEnter()
        {
            DoGetRandomChild();

            Finish();
        }

        void DoGetRandomChild()
        {
            var go = Fsm.GetOwnerDefaultTarget(gameObject);

            if (go == null)
            {
                return;
            }

            if (go.transform.childCount == 0)
            {
                return;
            }

            if (noRepeat.Value)
            {
                if (usedIndices.Count >= go.transform.childCount)
                {
                    usedIndices.Clear();
                }

                // With noRepeat, the pick is rolled again until its index is not in usedIndices; for
                // example, with children 0 to 2 and index 1 already used, only 0 or 2 is accepted.
                do
                {
                    index = Random.Range(0, go.transform.childCount);
                    tempGO = go.transform.GetChild(index).gameObject;
                } while (usedIndices.Contains(index));

                storeResult.Value = tempGO;
            }
            else
            {
                tempGO = go.transform.GetChild(Random.Range(0, go.transform.childCount)).gameObject;
                storeResult.Value = tempGO;
            }

            usedIndices.Add(index);
        }
    }
}
