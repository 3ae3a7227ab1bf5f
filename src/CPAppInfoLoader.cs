using System.IO;
using UnityEngine;

// Fetches the cross-promotion config (the app's own, else the category's, else the common one) into the new local update folder.
public class CPAppInfoLoader : DLCLoader {
	public static void Run(string appCfgUri, string catCfgUri, string comCfgUri) {
		var cp = GlobalSingletonBehaviourStd<CPStateController>.Instance;
		byte[] data = Fetch(appCfgUri) ?? Fetch(catCfgUri) ?? Fetch(comCfgUri);
		if (data == null) {
			Debug.Log(MgUnityExtension.AddTime("CPAppInfoLoader: no remote config"));
			Report(ActionState.AfterBreak, "CPAppInfoLoader");
			return;
		}
		// the new folder starts empty: no image of an older update stays in it
		if (Directory.Exists(cp.localNewCPUri)) {
			Directory.Delete(cp.localNewCPUri, true);
		}
		Save(cp.localNewCPConfigUri, data);
		Report(ActionState.AfterDone, "CPAppInfoLoader");
	}
}
