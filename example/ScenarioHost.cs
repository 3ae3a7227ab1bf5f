using System;
using System.Collections;
using System.IO;
using System.Reflection;
using UnityEngine;

// Runs a scenario text file (ScenarioPlayer's language) in the current scene until its threads end.
public static class ScenarioHost
{
	const int MaxFrames = 600 * 60;

	public static void Run(string scenarioFile)
	{
		var go = new GameObject(Path.GetFileNameWithoutExtension(scenarioFile));
		var player = go.AddComponent<ScenarioPlayer>();
		player.UseText = true;
		player.source_code = new TextWithFields { lines = File.ReadAllLines(scenarioFile), objects = new UnityEngine.Object[0] };

		// the player keeps its running threads to itself; the host only reads how many are left
		var threads = (IList)typeof(ScenarioPlayer).GetField("threads", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(player);

		int frames = 0;
		do
		{
			EngineHost.RunFrames(1);
		}
		while (player != null && threads.Count > 0 && ++frames < MaxFrames);
		Console.WriteLine(player != null && threads.Count > 0
			? "Scenario still running after " + MaxFrames + " frames: " + scenarioFile
			: "Scenario ended: " + scenarioFile);
	}
}
