/*
 * Runs trees of scenario entries as threads that advance once per frame, and keeps process-wide
 * string and object variables that they share. Init builds the root entry either from a Scenario
 * component on the same object or by parsing indented text lines from source_code. It then wraps
 * the root entry in a nested root stage that is owned by a ScenarioThread. Update refreshes the
 * time variable, steps every thread, logs and stops any thread that throws, and then drops
 * finished threads. ScenarioWindow lists the thread tags and variables in the debug GUI, and
 * clicking a tag there sets the log filter.
 */
using UnityEngine;
using Beldero.Utils;
using DebugGUIExtension;
using System.Collections.Generic;

public class ScenarioPlayer : MonoBehaviour
{
	public ScenarioWindow wndScenario;

	public bool PrintTrace;

	public bool InitOnAwake;

	public bool UseText;
	public bool UseBracketComments;
	/// <summary>
	/// Only read when UseText is set or when the object has no Scenario component.
	/// </summary>
	public TextWithFields source_code;

	/// <summary>
	/// Makes Init run once, even when Awake (with InitOnAwake) and Start both call it.
	/// </summary>
	bool initialized;

	Scenario scenario;
	ScenarioEntry root_entry;
		
	public class ScenarioWindow : GuiWindow
	{
		public ScenarioWindow() : base( null )
		{
			title = "Scenarios";
			windowRect = new Rect( 0, 0, 200, 200 );
			this.Center(); 

			BodyCallback = Draw_Body;
		}

		/// <summary>
		/// Shared by every window and built lazily from GUI.skin, which Unity only allows to be
		/// read inside OnGUI.
		/// </summary>
		private static GUIStyle btn_style = null;
		void InitStyles()
		{
			if( btn_style == null )
			{
				btn_style = new GUIStyle( GUI.skin.button );
				btn_style.alignment = TextAnchor.MiddleLeft;
				btn_style.margin = new RectOffset( 0,0,0,0 );
			}
		}
		
		void Draw_Body( GuiWindow wnd )
		{
			InitStyles();

			var current_tag = MonoBehaviourSingleton<DebugGUI>.Instance.wndLogs.filterTag;

			// The tags act like radio buttons: checking one selects it, unchecking the current one
			// clears the filter to null, and the result is written back after the loop.
			foreach( var log_tag in ScenarioPlayer.all_thread_tags )
			{
				bool is_current = log_tag == current_tag;
				var is_now_current = GUILayout.Toggle( is_current, log_tag, btn_style, GUILayout.ExpandWidth( false ) );
				if( is_now_current && !is_current ) current_tag = log_tag;
				else if( !is_now_current && is_current ) current_tag = null;
			}
			MonoBehaviourSingleton<DebugGUI>.Instance.wndLogs.filterTag = current_tag;

			foreach( var kv_pair in ScenarioPlayer.global_vars )
				GUILayout.Label( kv_pair.Key+" := "+kv_pair.Value );

			foreach( var kv_pair in ScenarioPlayer.global_obj_vars )
				GUILayout.Label( kv_pair.Key+" := "+kv_pair.Value.name );
		}
	}
						
	/// <summary>
	/// Keys are stored exactly as given, so "x" and "[x]" are separate entries; the add_brackets
	/// helpers wrap names in square brackets here and in braces in global_obj_vars.
	/// </summary>
	public static Dictionary<string,string> global_vars = new Dictionary<string,string>();
	public static Dictionary<string,Object> global_obj_vars = new Dictionary<string,Object>();
		/// <summary>
		/// Filled by the ScenarioThread constructor and never pruned here, so tags of finished
		/// threads stay listed.
		/// </summary>
		public static HashSet<string> all_thread_tags = new HashSet<string>();


	public static string GetVar( string name, string dflt = "", bool add_brackets = false )
	{
		if( add_brackets )
		{
			name = "["+name+"]";
		}

		string v;
		if( !global_vars.TryGetValue( name, out v ) )
			return dflt;

		return v;
	}

	/// <summary>
	/// Returns dflt both when the key is missing and when the value is not an integer; for example,
	/// "3.5" gives dflt.
	/// </summary>
	public static int GetIntVar( string name, int dflt = 0, bool add_brackets = false )
	{
		if( add_brackets )
		{
			name = "["+name+"]";
		}

		string v;
		if( !global_vars.TryGetValue( name, out v ) )
			return dflt;

		int i;
		if( !int.TryParse( v, out i ) )
			return dflt;

		return i;
	}

	public static float GetFloatVar( string name, float dflt = 0, bool add_brackets = false )
	{
		if( add_brackets )
		{
			name = "["+name+"]";
		}

		string v;
		if( !global_vars.TryGetValue( name, out v ) )
			return dflt;

		float f;
		if( !float.TryParse( v, out f ) )
			return dflt;

		return f;
	}

	/// <summary>
	/// Booleans are stored as integers: "0" is false and any other integer is true, while text such
	/// as "true" returns dflt.
	/// </summary>
	public static bool GetBoolVar( string name, bool dflt = false, bool add_brackets = false )
	{
		if( add_brackets )
		{
			name = "["+name+"]";
		}

		string v;
		if( !global_vars.TryGetValue( name, out v ) )
			return dflt;

		int i;
		if( !int.TryParse( v, out i ) )
			return dflt;

		return i != 0;
	}

	/// <summary>
	/// Object names are bracketed with braces, unlike the square brackets used by the string
	/// variables.
	/// </summary>
	public static Object GetObjVar( string name, Object dflt = null, bool add_brackets = false )
	{
		if( add_brackets )
		{
			name = "{"+name+"}";
		}

		Object v;
		if( !global_obj_vars.TryGetValue( name, out v ) )
			return dflt;

		return v;
	}

	public static void SetVar( string name, string v, bool add_brackets = false )
	{
		if( add_brackets )
		{
			name = "["+name+"]";
		}

		global_vars[name] = v;
	}

	public static void SetIntVar( string name, int v, bool add_brackets = false )
	{
		if( add_brackets )
		{
			name = "["+name+"]";
		}

		global_vars[name] = v.ToString();
	}

	public static void SetFloatVar( string name, float v, bool add_brackets = false )
	{
		if( add_brackets )
		{
			name = "["+name+"]";
		}

		global_vars[name] = v.ToString();
	}

	public static void SetBoolVar( string name, bool v, bool add_brackets = false )
	{
		if( add_brackets )
		{
			name = "["+name+"]";
		}

		// Written as "1" or "0" so that GetBoolVar reads it back.
		global_vars[name] = ((v ? 1 : 0)).ToString();
	}

	public static void SetObjVar( string name, Object v, bool add_brackets = false )
	{
		if( add_brackets )
		{
			name = "{"+name+"}";
		}

		global_obj_vars[name] = v;
	}

	public static bool SyncTimeRealtime { get; set; }
	public static AudioSource SyncTimeSound { get; set; }

	/// <summary>
	/// Takes the audio clip position when SyncTimeSound is set, and otherwise unscaled real time or
	/// scaled game time.
	/// </summary>
	static public float SyncTime
	{
		get
		{
			if( SyncTimeSound != null )
				return SyncTimeSound.time;
			else
				return SyncTimeRealtime ? Time.realtimeSinceStartup : Time.time;
		}
	}

	public static void UpdateTimeVars()
	{
		// The brackets are written into the key literally, so the value is read back with
		// GetFloatVar("Time.time", add_brackets: true).
		SetFloatVar( "[Time.time]", SyncTime );
	}
	
	/// <summary>
	/// Each stage type's OnScenarioInit hook runs before the root entry is built, and the root
	/// thread is then stepped once at once.
	/// </summary>
	void Init( )
	{
		if( initialized ) return;
		initialized = true;
		
		UpdateTimeVars();
		foreach( var si in ScenarioStages.StageInfos )
		{
			if( si.Value.OnScenarioInit != null )
				si.Value.OnScenarioInit();
		}
				
		scenario = GetComponent<Scenario>();
		// With no Scenario component, text parsing is used whatever UseText was set to.
		if( scenario == null ) UseText = true;
		
		if( UseText )
		{
			root_entry = new ScenarioEntry( string.Empty );
			root_entry.subentries = new List<ScenarioEntry>();
			ParseSourceCode();
		}
		else
		{
			root_entry = scenario.root_entry;
		}
		AddRootStageThread( true );
	}

	/// <summary>
	/// Keeps parallel stacks of open entries and their indents. For indents 0,1,1,0 on lines
	/// a,b,c,d: a goes under the root; b goes under a; c has the same indent, so it becomes b's
	/// sibling and replaces b on the stack; d pops c and becomes a's sibling under the root.
	/// </summary>
	void ParseSourceCode()
	{
		var cnt_objects = source_code.objects.Length;
		
		List<ScenarioEntry> path = new List<ScenarioEntry>();
		List<int> indents = new List<int>();
		
		path.Add( root_entry );
		// The -1 sentinel makes an indent of 0 deeper than the root, so top-level lines attach to
		// it.
		indents.Add( -1 );

		foreach( var line in source_code.lines )
		{
			var line_empty = true;

			// Counts leading whitespace elements as returned by ParseElements, not characters.
			var indent = 0;

				var sb = new System.Text.StringBuilder();
				var entry = new ScenarioEntry( string.Empty );
				entry.subentries = new List<ScenarioEntry>();
				Object obj = null;

				foreach( var text in TextWithFields.ParseElements( line ) )
				{
					if( TextWithFields.IsMeta( text ) )
					{
						// A valid index picks the object; a non-numeric or out-of-range index
						// leaves obj null but still makes the line count as non-empty, and a later
						// tag on the same line overrides an earlier one.
						if( TextWithFields.IsTag( text, "&object=" ) )
						{
							var str = text;
							TextWithFields.TagAndData( ref str );
							
							int index;
							if( !int.TryParse( str, out index ) )
								index = -1;

							if( index >= 0 && index < cnt_objects )
								obj = source_code.objects[index];
							
							line_empty = false;
						}
					}
					else
					{
						if( line_empty )
						{
							line_empty = char.IsWhiteSpace( text, 0 );
							if( line_empty ) indent++;
						}
						
						if( !line_empty )
							sb.Append( text );
					}
				}

				// Blank lines make no entry and leave the nesting stacks untouched.
				if( !line_empty )
				{
					entry.val_data = sb.ToString();
					entry.obj_data = obj;

					// Dedent. With a stack of indents 0,4 and a line at indent 2, the 4 is popped,
					// and since 2 > 0 the line becomes a child of the indent-0 entry.
					while( indent < indents[indents.Count-1] )
					{
						path.RemoveAt( path.Count - 1 );
						indents.RemoveAt( indents.Count - 1 );
					}

					ScenarioEntry parent;

					if( indent > indents[indents.Count-1] )
					{
						parent = path[path.Count-1];
						path.Add( entry );
						indents.Add( indent );
					}
					else
					{
						parent = path[path.Count-2];

						// The sibling replaces the previous entry, so deeper lines that follow
						// nest under it.
						path[path.Count-1] = entry;
					}

					parent.subentries.Add( entry );
				}
		}
	}
	
 	/// <summary>
 	/// Each call starts another independent thread from the beginning of root_entry, with empty
 	/// substitution tables.
 	/// </summary>
 	public void AddRootStageThread( bool update = false )
	{
		UpdateTimeVars();
		var stage = ScenarioStages.Stage_Nested.Create( null, root_entry ) as ScenarioStages.Stage_Nested;
		stage.substitutes = new Dictionary<string, string>();
		stage.obj_substitutes = new Dictionary<string, Object>();
		stage.scenario_player = this;
		stage.scenario_thread = new ScenarioThread( string.Empty, stage );
		stage.Init( string.Empty, null );
		threads.Add( stage.scenario_thread );
		if( update ) stage.Update();
	}
	
	void OnLevelWasLoaded( int level )
	{
		UpdateTimeVars();
		foreach( var si in ScenarioStages.StageInfos )
		{
			if( si.Value.OnLevelWasLoaded != null )
				si.Value.OnLevelWasLoaded();
		}
	}
	
	void Awake()
	{
		var instance = Beldero.Utils.MonoBehaviourSingleton<DebugGUI>.Instance;
        // The window is created only when a DebugGUI instance exists and no window was assigned in
        // advance.
        if( instance != null && wndScenario == null )
		{
			wndScenario = new ScenarioWindow();
			instance.AddExtraWindow( wndScenario );
		}

		if( InitOnAwake ) Init();
	}

	void Start()
	{
		Init();
	}
	
	internal List<ScenarioThread> threads = new List<ScenarioThread>();
	
	void Update()
	{
		bool remove_completed = false;
		
		UpdateTimeVars();

		bool fatal = false;

		// Count is read again on each pass, so a thread appended during this loop is also stepped
		// this frame.
		for( int i = 0; i < threads.Count; i++ )
		{
			ScenarioThread thread = threads[ i ];
			try
			{
				thread.root_stage.Update();
			}
			catch( System.Exception e )
			{
				fatal = true;

				DebugGUI.LogTag = thread.tag;

				if( Debug.isDebugBuild )
					Debug.LogException( e );

				// NOTE: stop thread
				thread.root_stage.is_finished = true;
			}

			if( thread.root_stage.is_finished )
				remove_completed = true;
		}

		if( fatal )
		{
			var dbg_wnd = Beldero.Utils.MonoBehaviourSingleton<DebugGUI>.Instance;
			dbg_wnd.InitWindows();

			// A hidden log window is resized to half the screen and scrolled to the end; a window
			// that is already visible keeps its layout.
			if( !dbg_wnd.wndLogs.is_visible )
			{
				var rt = dbg_wnd.wndLogs.windowRect; 
				rt.width = Screen.width * 0.5f;
				rt.height = Screen.height * 0.5f;
				dbg_wnd.wndLogs.windowRect = rt;
				dbg_wnd.wndLogs.scrollPosition = new Vector2( 0, float.PositiveInfinity );
				dbg_wnd.wndLogs.Show();
			}
		}
		
		if( remove_completed )
		{
			// Goes backward so that RemoveAt does not skip the next element.
			for( int i = threads.Count - 1; i >= 0; i-- )
			{
				ScenarioThread thread = threads[ i ];
				if( thread.root_stage.is_finished )
					threads.RemoveAt( i );
			}
		}
	}

	void OnGUI()
	{
		for( int i = 0; i < threads.Count; i++ )
			threads[i].root_stage.OnGUI();
	}
	
}
