/*
 * On entering its state, this PlayMaker action looks up its target GameObject and finishes at
 * once, so the state can move on in that same frame.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// AddSpot
    /// </summary>
    [ActionCategory("Monster_GameObject")]
    [Tooltip("Verification Correct Number Click")]
    public class AddSpot : FsmStateAction
    {
        [RequiredField]
        [Tooltip("The GameObject Clicked")]
        public FsmOwnerDefault gameObject;

        public override void OnEnter()
        {
            var go = Fsm.GetOwnerDefaultTarget(gameObject);

            Finish ();
        }
    }
}
