/*
 * Spawns one copy of GOForInstantiate under the owner on each entry while Counter is positive,
 * counting it down. It fires LastInstantiate on the first entry where Counter is no longer
 * positive. Each copy sits 20 units further along z than the one before.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
  [ActionCategory("Monster_GameObject")]
  [Tooltip("Verification Correct Number Click")]
  public class InstantiateGameObjForSecondGameAction : FsmStateAction
  {
    public FsmOwnerDefault gameObject;

    [Tooltip("The GameObject With All Other GObjs")]
    [RequiredField]
    public FsmGameObject GOForInstantiate;

    public FsmInt NeededNum, Counter;

    public FsmVector3 StartPosition;
    public FsmEvent LastInstantiate;



    public override void OnEnter()
    {

      GameObject GOToInst = GOForInstantiate.Value;
      GameObject parent = Fsm.GetOwnerDefaultTarget(gameObject);
      if (Counter.Value>0)
      {
        GameObject go = GameObject.Instantiate(GOToInst);

       
      
      go.transform.position = StartPosition.Value;
      go.SetActive(true);
      // Counter is an FSM variable, so the countdown carries over between entries. E.g. Counter 3
      // spawns on three entries and fires the event on the fourth.
      Counter.Value--;
        
      Vector3 vTemp = StartPosition.Value;
        vTemp.z += 20.0f;
        StartPosition.Value = vTemp;

        // The parent is set after the position, so the world position is kept.
        go.transform.parent = parent.transform;



      } else
      {
        Fsm.Event(LastInstantiate);
      }

      Finish();
    }
  }
}
