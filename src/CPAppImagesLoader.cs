using UnityEngine;

// Fetches the icon and the hot banner of every app of the new config into the new local update folder.
public class CPAppImagesLoader : DLCLoader {
	public static void Run() {
		var cp = GlobalSingletonBehaviourStd<CPStateController>.Instance;
		foreach (var app in cp.appDataHolderNew.AllApps) {
			foreach (string imageName in new string[] { app.shortBundleId, app.bannerIcon + CP31AppInfo.bannerSuffix }) {
				byte[] data = Fetch(cp.remoteCPUri + "/" + imageName + AppConfig.imageFileExt);
				if (data == null) {
					Debug.Log(MgUnityExtension.AddTime("CPAppImagesLoader: no remote image ") + imageName);
					Report(ActionState.AfterBreak, "CPAppImagesLoader");
					return;
				}
				Save(cp.localNewCPUri + "/" + imageName + AppConfig.imageFileExt, data);
			}
		}
		Report(ActionState.AfterDone, "CPAppImagesLoader");
	}
}
