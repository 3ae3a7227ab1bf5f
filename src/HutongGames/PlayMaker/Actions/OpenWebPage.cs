/*
 * Opens URL in the system browser only if it is set, is not empty and contains an http or https
 * address matched by the pattern, then finishes.
 */
using HutongGames.PlayMaker;
using System.Text.RegularExpressions;

namespace HutongGames.PlayMaker.Actions
{
	public class OpenWebPage : FsmStateAction
	{
		public FsmString URL = new FsmString();
		
		public override void OnEnter()
		{		 
			string pattern = @"(http|https):\/\/[\w\-_]+(\.[\w\-_]+)+([\w\-\.,@?^=%&amp;:/~\+#]*[\w\-\@?^=%&amp;/~\+#])?";
			var regex = new Regex(pattern);
			
			if(URL.IsNone == false && URL.Value.Length != 0)
			{
				MatchCollection matches = regex.Matches(URL.Value);
				// The pattern only has to match somewhere in the string; the full, unchanged
				// string is what gets opened.
				if( matches.Count != 0 )
				{
					UnityEngine.Application.OpenURL(URL.Value);
				}
			}
			Finish();
		}
	}
}
