/*
 * Writes alpha into the material colour of every object in objs, once on entry or every frame
 * while everyFrame is set. The value is first clamped to 0..1, and the clamped value is written
 * back into the FSM variable.
 */
using UnityEngine;
using HutongGames.PlayMaker;


namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Caltavel_UniAction")]
    public class Caltavel_SetAlphaVar : FsmStateAction
    {
        public FsmGameObject[] objs;
        public FsmFloat alpha;
        public FsmBool everyFrame;

        public override void OnEnter()
        {
            SetAlpha();
            if (!everyFrame.Value)
            {
                Finish();
            }
        }
        public override void OnUpdate()
        {
            SetAlpha();
        }



        public void SetAlpha()
        {            
            // Clamping changes the shared variable itself, so alpha 1.4 is stored back as 1.
            if (alpha.Value > 1)
            {
                alpha.Value = 1;
            }
            if (alpha.Value < 0)
            {
                alpha.Value = 0;
            }
            for (int i = 0; i < objs.Length; i++)
            {
                GameObject go = objs [i].Value;
                // Reading .material gives this renderer its own material instance, so objects that
                // shared the material keep their alpha.
                Color temp = go.GetComponent<Renderer> ().material.color;
                temp.a = alpha.Value;
                go.GetComponent<Renderer> ().material.color = temp;
            }
        }
    }
}
