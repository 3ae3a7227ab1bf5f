/*
 * Points every Looker on Vedro or its children at the owner by setting their lookObject to the
 * owner's transform, then finishes.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace HutongGames.PlayMaker.Actions
{
  [ActionCategory("Monster_GameObject")]
  [Tooltip("Verification Correct Number Click")]
  public class LoockerControl : FsmStateAction
  {
    [Tooltip("The GameObject Clicked")]
    [RequiredField]
    public FsmOwnerDefault gameObject;
    public FsmGameObject Vedro;

    GameObject go;
    public override void OnEnter()
    {
      go = Fsm.GetOwnerDefaultTarget(gameObject);

      // Called without the includeInactive flag, this skips Lookers on inactive children.
      var lookers = Vedro.Value.GetComponentsInChildren<Looker>();

      foreach (var looker in lookers)
      {
        looker.lookObject = go.transform;            
      }

      Finish();
       
      
    }

  }
}
