/*
 * Scene component with a root entry that is not serialized, and view toggles.
 */
using UnityEngine;
using System;

public class Scenario : MonoBehaviour {

	[NonSerialized]
	public ScenarioEntry root_entry;
	
	public bool compact_view;
	
	public bool advanced_view;
	
	public bool multiline;
	
}
