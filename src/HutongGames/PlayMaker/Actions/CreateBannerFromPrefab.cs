/*
 * A PlayMaker action that loads the banner prefab asset from Resources into the banner variable,
 * without instantiating it, and finishes at once.
 */
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;


namespace HutongGames.PlayMaker.Actions
{
  public class CreateBannerFromPrefab : FsmStateAction
  {
    public override void OnEnter()
    {
        banner.Value = Resources.Load("Prefabs/CPAppBanner") as GameObject;
        Finish();
    }

    public FsmGameObject banner;
  }
}
