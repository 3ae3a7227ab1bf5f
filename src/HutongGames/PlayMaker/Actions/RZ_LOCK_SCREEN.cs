/*
 * Turns on the BoxCollider of the camera tagged MainCamera for Lock and turns it off for Unlock,
 * then finishes. That camera must have a BoxCollider, and Camera.main looks it up by tag on each
 * run.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("FF2_Velverel")]
    public class RZ_LOCK_SCREEN : FsmStateAction
    {
        public StatusEnum Status;

        public enum StatusEnum
        {
            Lock,
            Unlock
        }

        public override void OnEnter()
        {
            switch (Status)
            {
                case StatusEnum.Lock:
                    Camera.main.GetComponent<BoxCollider>().enabled = true;
                    break;
                case StatusEnum.Unlock:
                    Camera.main.GetComponent<BoxCollider>().enabled = false;
                    break;
                default:
                    break;
            }

            Finish();
        }

    }
}
