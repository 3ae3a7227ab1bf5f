/*
 * Sets a wait time that shrinks as CorrectNumber grows. With some chance, it also stores the
 * owner's child named after that number, and on the first round it always does.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
  [ActionCategory("Monster_GameObject")]
  [Tooltip("change to corr")]
  public class ChangerToCorrectNum : FsmStateAction
  {
    [RequiredField]
    public FsmOwnerDefault gameObject;

    public FsmGameObject storeResult;

    [Tooltip("The Correct Number")]
    public FsmInt CorrectNumber;

    [Tooltip("The Wait Time")]
    public FsmFloat TimeForWait;

    [Tooltip("Bool for first round")]
    public FsmBool IsThisFirstRound = true;

    public override void OnEnter()
    {
      // The base wait is 2 s minus 0.1 s per number, scaled by a random factor between 0.8 and
      // 1.2. E.g. CorrectNumber 5 gives 1.5 s, so the wait ends up between 1.2 and 1.8 s.
      TimeForWait.Value = (2.0f - CorrectNumber.Value * 0.1f) * (0.8f + Random.value*0.4f);

      DoGetRandomChild();

      Finish();
    }

    void DoGetRandomChild()
    {
      var goRoot = Fsm.GetOwnerDefaultTarget(gameObject);
      if (goRoot == null)
      {
        return;
      }
      var numChildren = goRoot.transform.childCount;
      if (numChildren == 0)
      {
        return;
      }

      // The pick chance is 60% minus 2% per number, so CorrectNumber 5 gives 50%. When no pick
      // happens, storeResult keeps its previous value.
      if (Random.value<0.6f-CorrectNumber.Value*0.02f || IsThisFirstRound.Value)
      {
        IsThisFirstRound.Value = false;
        // The child name is the number followed by _NUM, e.g. 5_NUM.
        var foundChild = goRoot.FindChild(""+CorrectNumber.Value + "_NUM");
        if (foundChild)
          storeResult.Value = foundChild;
      }
    }
  }
}
