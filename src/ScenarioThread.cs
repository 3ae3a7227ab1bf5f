/*
 * Holds one running scenario: its root stage, a display tag registered in ScenarioPlayer's shared
 * tag set, and internal stop and goto flags.
 */
using UnityEngine;

public class ScenarioThread
{
	public string name { get; private set; }
	
	public ScenarioStages.Stage root_stage { get; private set; }

	public string tag { get; private set; }

	public ScenarioThread( string name, ScenarioStages.Stage stage )
	{
		this.name = name;
		this.root_stage = stage;
		tag = stage.scenario_player.name;
		// A player named "Intro" with the thread name "music" gets the tag "Intro (music)".
		if( !string.IsNullOrEmpty( name ) )
			tag = tag+" ("+name+")";

		if( !ScenarioPlayer.all_thread_tags.Contains( tag ) ) ScenarioPlayer.all_thread_tags.Add( tag );
	}

	internal bool stop_scenario = false;

	internal bool goto_loop = false;
	internal string goto_label = string.Empty;

	public void SetGoto( string goto_label, bool goto_loop = false )
	{
		this.goto_label = goto_label;
		this.goto_loop = goto_loop;
	}
}
