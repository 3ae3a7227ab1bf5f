/*
 * Fades the colour of the target MeshRenderer's material from a start colour to ToColor over time
 * seconds, then sends finishEvent if it is set and finishes. OnEnter prepares the material and
 * stores both colours as separate channels, and OnUpdate blends them frame by frame. If there is
 * no MeshRenderer or no material, a warning is logged and the event fires at once.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Velverel/FunnyFoods2+")]
    public class SetColor : FsmStateAction
    {

        public FsmOwnerDefault GO;
        public bool FromSelfColor;
        public FsmColor FromColor;
        public FsmColor ToColor;
        [HasFloatSliderAttribute(0, 1)]
        public FsmFloat TextureInfluence = 1f;
        public FsmFloat time;

        float fromR = 0;
        float fromG = 0;
        float fromB = 0;
        float fromA = 0;
        float toR = 0;
        float toG = 0;
        float toB = 0;
        float toA = 0;
        float currentTime;
        float R, G, B, A;

        Material material;
        Renderer renderer;

        public FsmEvent finishEvent;

        public override void OnEnter()
        {
            currentTime = 0;

            GameObject go = Fsm.GetOwnerDefaultTarget(GO);
            renderer = go.GetComponent<MeshRenderer>();

            if (renderer)
            {
                material = renderer.material;

                if (material)
                {
                    // A material that has no "_Color" property gets the Custom/OutlineShader,
                    // found by name, before the outline properties below are set.
                    if (!material.HasProperty("_Color"))
                    {
                        material.shader = Shader.Find("Custom/OutlineShader");
                    }

                    // Values above 1 are capped at 1; values below 0 pass through unchanged.
                    if (TextureInfluence.Value > 1)
                    {
                        TextureInfluence = 1;
                    }

                    // These outline values are written on every entry, whatever the material held
                    // before.
                    go.GetComponent<Renderer>().material.SetFloat("_OutlineSize", 0f);
                    go.GetComponent<Renderer>().material.SetFloat("_TexInfluence", TextureInfluence.Value);
                    go.GetComponent<Renderer>().material.SetVector("_OutlineColor", new Vector4(0, 0, 0, 0));


                    if (FromSelfColor == true)
                    {
                        fromR = material.color.r;
                        fromG = material.color.g;
                        fromB = material.color.b;
                        fromA = material.color.a;
                    }
                    else
                    {
                        fromR = FromColor.Value.r;
                        fromG = FromColor.Value.g;
                        fromB = FromColor.Value.b;
                        fromA = FromColor.Value.a;

                        // Writing the start colour now makes the first frame begin from FromColor
                        // rather than from the material's current colour.
                        material.color = new Color(fromR, fromG, fromB, fromA);
                    }

                    toR = ToColor.Value.r;
                    toG = ToColor.Value.g;
                    toB = ToColor.Value.b;
                    toA = ToColor.Value.a;
                }
                else
                {
                    Debug.LogWarning("No Material!!!");
                    if (finishEvent != null)
                        base.Fsm.Event(finishEvent);
                    base.Finish();
                }
            }
            else
            {
                Debug.LogWarning("No MeshRenderer!!!");
                if (finishEvent != null)
                    base.Fsm.Event(finishEvent);

                base.Finish();
            }
        }

        public override void OnUpdate()
        {
            currentTime += Time.deltaTime;
            // x is the fraction of the fade done, and Lerp clamps it to 0..1. With time at 2 and
            // 0.5 s frames, x runs 0.25, 0.5, 0.75, 1.0 and 1.25, so the colour reaches the target
            // on the fourth frame and the action finishes on the fifth. With time at 0, x is
            // infinite and the fade completes on the first frame.
            float x = currentTime / time.Value;
            R = Mathf.Lerp(fromR, toR, x);
            G = Mathf.Lerp(fromG, toG, x);
            B = Mathf.Lerp(fromB, toB, x);
            A = Mathf.Lerp(fromA, toA, x);

            material.color = new Color(R, G, B, A);

            if (x > 1)
            {
                if (finishEvent != null)
                    base.Fsm.Event(finishEvent);
                base.Finish();
            }
        }

        public override void OnExit()
        {
            currentTime = 0;
            time.Value = time.Value;
        }
    }
}
