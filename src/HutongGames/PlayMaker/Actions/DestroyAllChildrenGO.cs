/*
 * Destroys every direct child of the owner, then finishes at once.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
  [ActionCategory("Monster_GameObject")]
  [Tooltip("Verification is anim plaing")]
  public class DestroyAllChildrenGO : FsmStateAction
  {
    public FsmOwnerDefault gameObject;

    public override void OnEnter()
    {
      GameObject parent = Fsm.GetOwnerDefaultTarget(gameObject);

      var numChildren = parent.transform.childCount;

      if (numChildren > 0)
      {
        // Destroy takes effect only at the end of the frame. The child count and indices therefore
        // stay unchanged during the loop.
        for (int i = numChildren - 1; i >= 0; i--)
        {
          GameObject child = parent.transform.GetChild(i).gameObject;
          GameObject.Destroy(child);
        }
      }

      Finish();
    }

  }
}
