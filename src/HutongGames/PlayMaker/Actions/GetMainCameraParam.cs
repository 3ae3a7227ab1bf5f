/*
 * Stores the main camera's half-extents, aspect and position once, then finishes.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
  [ActionCategory("Monster_Camera")]
  public class GetMainCameraParam : FsmStateAction
  {
    public FsmFloat XSize;
    public FsmFloat YSize;
    public FsmFloat aspect;
    public FsmVector3 Pos;

    public override void OnEnter()
    {
      Camera cam = Camera.main;
      // orthographicSize is half the view height, so size 5 with aspect 1.6 gives XSize 8 and
      // YSize 5 in world units.
      XSize.Value = cam.orthographicSize * cam.aspect;
      YSize.Value = cam.orthographicSize;
      aspect.Value = cam.aspect;
      Pos.Value = cam.gameObject.transform.position;
      Finish();  
    }
  }
}
