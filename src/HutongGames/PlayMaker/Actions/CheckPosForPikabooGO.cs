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

      var G1 = Parent1.Value;
      var G2 = Parent2.Value;

      var c1 = G1.transform.childCount;
      var c2 = G2.transform.childCount;


      // Both parents are dereferenced without a null check, so both must be assigned. A parent
      // with no children adds no constraint.
      if (c1 > 0)
      {
        for (int i = 0; i < c1; i++)
        {
          if (CheckDistance(posToTest.Value-G1.transform.GetChild(i).position ))
            good = false;
        }
      }

      if (c2 > 0)
      {
        for (int i = 0; i < c2; i++)
        {
          if (CheckDistance(posToTest.Value - G2.transform.GetChild(i).position))
            good = false;
        }
      }

      storeValue.Value = good;

      Finish();
    }

    public bool CheckDistance(Vector3 V1)
    {

      // A gap exactly equal to distance counts as far enough, because the test is strictly
      // less-than.
      float T = Mathf.Sqrt(V1.x * V1.x + V1.y * V1.y);

      return T < distance.Value;
    }


  }
}
