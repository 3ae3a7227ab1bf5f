/*
 * Destroys a GameObject and, when asked, detaches its children first so they survive it.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("FF2_Velverel")]
    [Tooltip("Destroys a Game Object in 1 frame")]
    public class RZ_FastDestroyObject : FsmStateAction
    {
        [RequiredField]
        [Tooltip("The GameObject to destroy.")]
        public FsmGameObject gameObject;

        [Tooltip("Detach children before destroying the Game Object.")]
        public FsmBool detachChildren;

        public override void Reset()
        {
            gameObject = null;
        }

        public override void OnEnter()
        {
            var go = gameObject.Value;
            if (go != null)
            {
                // Unparenting takes the object out of its parent's child list at once, while
                // Destroy only takes effect at the end of the frame.
                go.transform.parent = null;
                UnityEngine.Object.Destroy(go);
                // Detaching still works after the Destroy call, because the object stays alive
                // until that frame ends.
                if (detachChildren.Value)
                {
                    go.transform.DetachChildren();
                }
            }

            Finish();
        }
    }
}
