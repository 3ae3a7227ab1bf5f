/*
 * A PlayMaker action that stores whether the app list for the current language is empty, then
 * finishes at once.
 */
namespace HutongGames.PlayMaker.Actions
{
	public class CheckVariableForKross : FsmStateAction
	{
		public FsmBool Bool;
		
		public override void OnEnter()
		{	
			Bool.Value = GlobalSingletonBehaviourStd<CPStateController>.Instance.IsEmptyAppListForCurrentLang;
			
			Finish ();
		}
	}
}
