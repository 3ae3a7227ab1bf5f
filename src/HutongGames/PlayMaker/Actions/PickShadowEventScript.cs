/*
 * Looks among ParentShadow's children for one named like ParentGO whose x/y position lies within
 * Distance of the owner. It stores that child in store and fires CorrectShadowFounded.
 */
using HutongGames.PlayMaker;
using UnityEngine;
namespace HutongGames.PlayMaker.Actions
{
  [ActionCategory("Monster_GameObject")]
  public class PickShadowEventScript : FsmStateAction
  {
    [RequiredField]
    public FsmOwnerDefault gameObject;
    public FsmGameObject ParentShadow;
    public FsmGameObject ParentGO;

    public FsmGameObject store;
    
    public FsmFloat Distance;


    public FsmEvent CorrectShadowFounded, Not;

    public override void OnEnter()
    {
      GameObject currentGO=Fsm.GetOwnerDefaultTarget(gameObject);

      GameObject go = ParentShadow.Value;

      for (var i = 0; i < go.transform.childCount; i++)
      {
        GameObject child = go.transform.GetChild(i).gameObject;
        // String.Equals compares ordinally, so names must match exactly, including case.
        if (child.gameObject.name.Equals(ParentGO.Value.name)) {
          if (range(child.transform.position-currentGO.transform.position)<Distance.Value) {
            store.Value = child;
            Fsm.Event(CorrectShadowFounded);
            Finish();
            return;
          }          
        }
      }
      Fsm.Event(Not);

      Finish();
    }
    public float range(Vector3 V)
    {
        // z is ignored, so a difference in depth does not affect the match.
        return (Mathf.Sqrt(V.x*V.x+V.y*V.y));
    }
    
  }

}
