/*
 * Resolves the owner into go on entry and finishes at once.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
  [ActionCategory("Monster_GameObject")]
  [Tooltip("Gets the Child of a GameObject by Index.\nE.g., O to get the first child. HINT: Use this with an integer variable to iterate through children.")]
  public class InitShadowForPryatki : FsmStateAction
  {
    [Tooltip("The GameObject to search.")]
    [RequiredField]
    public FsmOwnerDefault gameObject;
    
    public FsmInt Counter;
    public FsmVector3 StartPos, deltaPos;

    Shader shader;
    GameObject go;
    string shaderName = "Custom/OutlineShader";
    public override void OnEnter()
    {
      go = Fsm.GetOwnerDefaultTarget(gameObject);
      Finish();
    }


  }
}
