/*
 * Writes float, vector and colour values into shader properties of the target Renderer's material,
 * once, or every frame while everyFrame is true. The target is fetched once on entry and reused in
 * OnUpdate.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Velverel/FunnyFoods2+")]
    public class Velverel_CutAlpha : FsmStateAction
    {
        [Tooltip("The GameObject to set.")]
        [RequiredField]
        public FsmOwnerDefault gameObject;

        public FsmFloat alpha;
        public FsmFloat Wscale;
        public FsmFloat RValue;
        public FsmColor Color;

        public FsmBool everyFrame;

        GameObject go;

        public override void OnEnter()
        {
            go = Fsm.GetOwnerDefaultTarget(gameObject);

            SetAlphaCut();

            if (!everyFrame.Value)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            SetAlphaCut();
        }

        public void SetAlphaCut()
        {
            // alpha feeds the _Angle property, not the alpha channel of any colour.
            go.GetComponent<Renderer>().material.SetFloat("_Angle", alpha.Value);
            // Only the w component carries Wscale; x, y and z are fixed at 0, 0 and 1.
            go.GetComponent<Renderer>().material.SetVector("_PosScale", new Vector4(0, 0, 1, Wscale.Value));
            go.GetComponent<Renderer>().material.SetColor("_MaskedColor", Color.Value);
            go.GetComponent<Renderer>().material.SetVector("_MaskedColor", new Vector4(RValue.Value, 0, 0, 1));
        }
    }
}
