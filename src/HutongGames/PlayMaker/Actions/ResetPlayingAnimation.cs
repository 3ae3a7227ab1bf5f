/*
 * Snaps the legacy Animation clips that are playing on each listed object back to their first
 * frame and stops them from advancing, once on entry. Null targets and objects without an
 * Animation component are skipped.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Velverel/FunnyFoods2+")]
    public class ResetPlayingAnimation : FsmStateAction
    {
        public FsmOwnerDefault[] gameObject;

        public override void OnEnter()
        {
            for (int i = 0; i < gameObject.Length; i++)
            {

                if (Fsm.GetOwnerDefaultTarget(gameObject[i]))
                {
                    var go = Fsm.GetOwnerDefaultTarget(gameObject[i]);

                    if (go.GetComponent<Animation>())
                    {
                        var gAnim = go.GetComponent<Animation>();

                        foreach (AnimationState state in gAnim)
                        {
                            string stateName = state.name;

                            if (gAnim.IsPlaying(stateName))
                            {
                                var state1 = gAnim[stateName];
                                // Setting time to 0, enabling the state, sampling and then
                                // disabling it applies the clip's first-frame pose immediately.
                                // Disabling the state afterwards keeps it from playing on.
                                state1.time = 0;
                                state1.enabled = true;
                                gAnim.Sample();
                                state1.enabled = false;
                            }
                        }
                    }
                }
            }
            Finish();
        }
    }
}
