/*
 * Copies whether the owner's legacy Animation component is playing into isPlaying. It does this
 * once on entry, or every frame while EveryFrame is set.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
  [Tooltip ("Verification is anim plaing")]
  [ActionCategory("Monster_Animation")]
    public class AnimationIsPlaing : FsmStateAction
    {
        [Tooltip("The GameObject Clicked")]
        [RequiredField]
        public FsmOwnerDefault gameObject;
        [Tooltip("bool for store result")]
        [RequiredField]
        public FsmBool isPlaying;
        public FsmBool EveryFrame;
        GameObject go;
        public override void OnEnter()
        {
            // The target is cached here and reused by OnUpdate, so it stays fixed while the state
            // runs.
            go=Fsm.GetOwnerDefaultTarget(gameObject);
            // isPlaying is true when any clip on the component is playing.
            isPlaying.Value=go.GetComponent<Animation>().isPlaying;
            if (!EveryFrame.Value)
            {
                Finish();
            }
        }
        public override void OnUpdate()
        {
            if (EveryFrame.Value)
            {
                isPlaying.Value=go.GetComponent<Animation>().isPlaying;    
            }
        }
    }
}
