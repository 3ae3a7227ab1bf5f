// Stand-in for the Unity engine: the log, to the console and EngineHost.Log (not Unity's code).
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static bool isDebugBuild { get { return EngineHost.DebugBuild; } }

		public static void Log(object message) { Write(LogType.Log, message, null); }
		/// <summary>
		/// The context argument is ignored here; Unity uses it to link the message to that object
		/// in the editor console.
		/// </summary>
		public static void Log(object message, Object context) { Write(LogType.Log, message, null); }
		public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
		public static void LogError(object message) { Write(LogType.Error, message, null); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace); }

		static void Write(LogType type, object message, string stackTrace)
		{
			string text = message == null ? "Null" : message.ToString();
			string line = type == LogType.Log ? text : type + ": " + text;
			EngineHost.Log.Add(line);
			Console.WriteLine(stackTrace == null ? line : line + "\n" + stackTrace);
			Application.RaiseLog(text, stackTrace ?? "", type);
		}
	}
}
