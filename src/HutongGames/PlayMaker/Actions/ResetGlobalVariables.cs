/*
 * Clears every listed variable once on entry: ints and floats go to 0, strings to empty and
 * GameObjects to null, then the action finishes. Despite its name, it works on whatever variables
 * are bound in the inspector.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class ResetGlobalVariables : FsmStateAction
    {
        /// <summary>
        /// Empty arrays are allowed and skipped. Each entry is written through its Value, so the
        /// bound variable itself changes.
        /// </summary>
        public FsmInt[] intVariable;
        public FsmFloat[] floatVariable;
        public FsmString[] stringVariable;
        public FsmGameObject[] gameobjectVariable;

        public override void OnEnter()
        {
            if (intVariable.Length > 0)
            {
                foreach (var item in intVariable)
                {
                    item.Value = 0;
                }
            }

            if (floatVariable.Length > 0)
            {
                foreach (var item in floatVariable)
                {
                    item.Value = 0;
                }
            }

            if (stringVariable.Length > 0)
            {
                foreach (var item in stringVariable)
                {
                    item.Value = string.Empty;
                }
            }

            if (gameobjectVariable.Length > 0)
            {
                foreach (var item in gameobjectVariable)
                {
                    item.Value = null;
                }
            }

            Finish();
        }
    }
}
