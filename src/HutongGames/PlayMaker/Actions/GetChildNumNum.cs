/*
 * Walks down the owner's hierarchy one level for each entry in childIndexes and stores the object
 * it reaches. Each index is taken modulo the current object's child count, so large indices wrap
 * around.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
  [ActionCategory("Monster_GameObject")]
  [Tooltip("Gets the Child of a GameObject by Index.\nE.g., O to get the first child. HINT: Use this with an integer variable to iterate through children.")]
  public class GetChildNumNum : FsmStateAction
  {
    [Tooltip("The GameObject to search.")]
    [RequiredField]
    public FsmOwnerDefault gameObject;
    [RequiredField]
    [Tooltip("The index of the child to find.")]
    public FsmInt[] childIndexes;
    [Tooltip("Store the child in a GameObject variable.")]
    [RequiredField]
    [UIHint(UIHint.Variable)]
    public FsmGameObject store;


    public override void OnEnter()
    {
      store.Value = DoGetChildNum(Fsm.GetOwnerDefaultTarget(gameObject));

      Finish();
    }

    GameObject DoGetChildNum(GameObject go)
    {
      // E.g. indexes {5, 0} on a root with 3 children pick child 2, then that child's first child.
      // An empty array stores the owner itself. A level with no children makes the modulo divide
      // by zero.
      foreach (var childIndex in childIndexes)
      {
        go = go.transform.GetChild(childIndex.Value % go.transform.childCount).gameObject;
      }
      return go; 
    }

  }
}
