/*
 * Checks whether posToTest stays at least distance away from every child of Parent1 and Parent2,
 * and stores the answer in storeValue. Only x and y are measured, so objects at different depths
 * still count as close. A single near child is enough to make the result false.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
  [ActionCategory("Monster_Vector3")]
  [Tooltip("change to corr")]
  public class CheckPosForPikabooGO : FsmStateAction
  {
    
    public FsmVector3 posToTest;
    public FsmGameObject Parent1;
    public FsmGameObject Parent2;
    public FsmFloat distance;

    public FsmBool storeValue;


    Vector3 thisPos, otherPos;
    bool good = true;
    public override void OnEnter()
    {
      storeValue.Value = true;
      good=true;

      var parent1 = Parent1.Value;
      var parent2 = Parent2.Value;

      var childCount1 = parent1.transform.childCount;
      var childCount2 = parent2.transform.childCount;


      // Both parents are dereferenced without a null check, so both must be assigned. A parent
      // with no children adds no constraint.
      if (childCount1 > 0)
      {
        for (int i = 0; i < childCount1; i++)
        {
          if (CheckDistance(posToTest.Value-parent1.transform.GetChild(i).position ))
            good = false;
        }
      }

      if (childCount2 > 0)
      {
        for (int i = 0; i < childCount2; i++)
        {
          if (CheckDistance(posToTest.Value - parent2.transform.GetChild(i).position))
            good = false;
        }
      }

      storeValue.Value = good;

      Finish();
    }

    public bool CheckDistance(Vector3 offset)
    {

      // A gap exactly equal to distance counts as far enough, because the test is strictly
      // less-than.
      float planarDistance = Mathf.Sqrt(offset.x * offset.x + offset.y * offset.y);

      return planarDistance < distance.Value;
    }


  }
}
