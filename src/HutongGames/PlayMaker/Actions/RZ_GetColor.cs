/*
 * Copies the colour of the target Renderer's material into a colour variable, once, or every frame
 * while the state is active when everyFrame is set.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class RZ_GetColor : FsmStateAction
    {
        public FsmOwnerDefault gameObject;
        [RequiredField]
        public FsmColor color;
        public bool everyFrame;

        public override void Reset()
        {
            gameObject = null;
            color = Color.black;
            everyFrame = false;
        }

        public override void OnEnter()
        {
            DoGetColor();

            if (!everyFrame)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            DoGetColor();
        }

        void DoGetColor()
        {
            var go = Fsm.GetOwnerDefaultTarget(gameObject);
            color.Value = go.GetComponent<Renderer>().material.color;
        }
    }
}
