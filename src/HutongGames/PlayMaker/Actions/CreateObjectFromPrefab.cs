/*
 * Loads a GameObject by name from Resources/Prefabs and stores the asset itself, not an instance,
 * then finishes. A name that is not found stores null.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
  public class CreateObjectFromPrefab : FsmStateAction
  {
    public FsmString prefabName;

    public FsmGameObject storeGameObject;

    public override void OnEnter()
    {
      storeGameObject.Value = Resources.Load("Prefabs/" + prefabName.Value) as GameObject;

      Finish();
    }
  }
}
