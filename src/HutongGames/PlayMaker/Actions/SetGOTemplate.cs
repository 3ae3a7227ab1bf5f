/*
 * Replaces the template of the PlayMakerFSM on the target object with the chosen FsmTemplate, then
 * finishes. If any step throws, for example because the PlayMakerFSM is missing, an error is
 * logged and the action does not finish.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Velverel/FunnyFoods2+")]
    public class SetGOTemplate : FsmStateAction
    {

        public global::FsmTemplate template;
        public FsmOwnerDefault GameObject;

        public override void OnEnter()
        {
            try
            {
                Fsm.GetOwnerDefaultTarget(GameObject).GetComponent<PlayMakerFSM>().SetFsmTemplate(template);
                Finish();
            }
            catch
            {
                Debug.LogError("Нету преймейкера или что то другое");
            }
        }
    }
}
