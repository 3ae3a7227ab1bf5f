using System;
using System.IO;
using UnityEngine;

// Base of the downloaders of remote content: the remote address is a setting pointing at files (a path or a file:// uri).
public class DLCLoader {
	public enum LoadingState {
		Ready,
		Run,
		Stop
	}
	
	public enum ActionState {
		AfterDone,
		AfterBreak
	}
	
	// content of a file:// uri or a path (relative paths are under Application.dataPath), null if it can't be read
	protected static byte[] Fetch(string uri) {
		if (string.IsNullOrEmpty(uri)) {
			return null;
		}
		string path = uri.StartsWith("file://") ? new Uri(uri).LocalPath : uri;
		if (!Path.IsPathRooted(path)) {
			path = Path.Combine(Application.dataPath, path);
		}
		return File.Exists(path) ? File.ReadAllBytes(path) : null;
	}
	
	protected static void Save(string path, byte[] data) {
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllBytes(path, data);
	}
	
	protected static void Report(ActionState actionState, string loaderName) {
		if (Messenger.eventTable.ContainsKey(AppState.EventTypes.cpRemoteUpdateData)) {
			Messenger.Broadcast(AppState.EventTypes.cpRemoteUpdateData, actionState, loaderName);
		}
	}
}
