/*
 * Copies the animation name set in the editor into Store and finishes. The target object is not
 * read.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
  [ActionCategory("Monster_Animation")]
  [Tooltip("Not Work With -1 Speed!!!")]
  public class GetAnimClipName : FsmStateAction
  {
    
    
    [RequiredField] [Tooltip("Game Object to play the animation on.")]
    public FsmOwnerDefault gameObject;

    [Tooltip("The name of the animation to play.")]
    [UIHint(UIHint.Animation)]
    public FsmString animName;

    public FsmString Store;

    public override void OnEnter()
    {
      Store.Value = animName.Value;

      Finish();
    }
   
  }
}
