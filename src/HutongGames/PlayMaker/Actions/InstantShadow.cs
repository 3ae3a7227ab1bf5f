/*
 * Spawns one copy of GOForInstantiate under the owner on each entry, placing it at StartPosition
 * with the given scale. The copy is named from NeededNum minus Counter. StartPosition then moves
 * Distance along x, so repeated entries lay the copies in a row; with more than three pieces it
 * also drops once to a second row.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{

  [ActionCategory("Monster_GameObject")]
  [Tooltip("Verification Correct Number Click")]
  public class InstantShadow : FsmStateAction
  {
    [Tooltip("The GameObject With All Other GObjs")]
    [RequiredField]
    public FsmOwnerDefault gameObject;

    public FsmGameObject GOForInstantiate;

    public FsmInt NeededNum, Counter;

    public FsmVector3 StartPosition,scale;
    public FsmFloat Distance;

    public FsmBool isSdvig=false;

    public override void OnEnter()
    {
      GameObject GOToInst=GOForInstantiate.Value;
      GameObject parent=Fsm.GetOwnerDefaultTarget(gameObject);
      {
        GameObject go = GameObject.Instantiate(GOToInst);



        go.transform.position = StartPosition.Value;
        // E.g. NeededNum 5 and Counter 2 give the name 3thShadow.
        go.name = ""+ (NeededNum.Value - Counter.Value)+"thShadow";

        // The parent is set after the position, so the world position is kept. localScale is set
        // afterwards and is therefore relative to the parent.
        go.transform.parent = parent.transform;

        go.transform.localScale = scale.Value;

        go.SetActive(true);
     
        StartPosition.Value += new Vector3(Distance.Value, 0.0f, 0.0f);
        // E.g. with NeededNum 6 and Distance 1, the shift happens while Counter is below 4; it
        // moves back 3 on x and down 1. No later entry shifts again until isSdvig is cleared.
        if (NeededNum.Value>3 && Counter.Value<NeededNum.Value/2+1 && !isSdvig.Value)
        {
          StartPosition.Value -= new Vector3(Distance.Value*((NeededNum.Value - 1)/2 + 1), Distance.Value, 0);
          isSdvig.Value = true;
        }
      }

      Finish();
    }
  }
}
