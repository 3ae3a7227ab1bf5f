/*
 * Runs a text-driven scenario as a tree of stages. GatherStages uses reflection over the public
 * nested Stage subclasses to build a table from command names, taken from their Stage attributes,
 * to their static Create, OnScenarioInit and OnLevelWasLoaded methods. A Stage_Nested walks the
 * subentries of its ScenarioEntry in order. For each line it substitutes variables, strips
 * comments, honours a pending goto label and handles := assignments, then looks the first word up
 * in that table or in the macro table to create a child stage and Init it. It updates that child
 * every frame until the child reports is_finished. Children share their parent's substitutes,
 * obj_substitutes, player and thread by reference, so a variable set by one child is seen by its
 * siblings. A trailing continue, break or return symbol on a line ends the current pass, ends the
 * loop, or unwinds the whole thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;

using ObjectUtils = Beldero.Utils.ObjectUtils;


public static class ScenarioStages
{
	/// <summary>
	/// Names of the commands whose attribute sets Foldout; GatherStages fills this together with
	/// stage_infos.
	/// </summary>
	private static List<string> foldout_stages;

	/// <summary>
	/// Stays null until the first lookup, and GatherStages treats a non-null value as "already
	/// gathered", so both collections are built only once per run.
	/// </summary>
	private static Dictionary<string, StageInfo> stage_infos = null;

	/// <summary>
	/// Builds the command table lazily on first read; ParseStage looks up the first word of each
	/// script line here.
	/// </summary>
	public static Dictionary<string, StageInfo> StageInfos
	{
		get
		{
			if (stage_infos == null) {
				GatherStages();
			}
			return stage_infos;
		}
	}

	/// <summary>
	/// Matches a whole command word only: with "if" registered, "if a = 1" and "if" return true,
	/// while "iffy 1" does not, because the name must be followed by a space or end the text.
	/// </summary>
	public static bool IsStageFoldout(string val_data)
	{
		if (foldout_stages == null) {
			GatherStages();
		}

		foreach (string cmd_name in foldout_stages) {
			if (val_data == cmd_name || val_data.StartsWith(cmd_name + " ")) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Binds a public static method to delegate type T. It returns null when the method is absent,
	/// and also when the signature does not fit, because CreateDelegate is called with
	/// throwOnBindFailure set to false.
	/// </summary>
	private static T _GetStaticDelegate<T>(Type type, string name) where T : class
	{
		MethodInfo method = type.GetMethod(name, BindingFlags.Static | BindingFlags.Public);
		if (method == null) {
			return null;
		}

		return Delegate.CreateDelegate(typeof(T), method, false) as T;
	}

	/// <summary>
	/// Walks the public nested types, keeps the Stage subclasses that have a static Create matching
	/// StageCreator, and adds one StageInfo per StageAttribute on the class. Several attributes
	/// register one class under several names with the same delegates, so Stage_Nested answers to
	/// both "if" and "nested". Two attributes with the same command name make Dictionary.Add throw.
	/// </summary>
	private static void GatherStages()
	{
		if (stage_infos != null) {
			return;
		}

		stage_infos = new Dictionary<string, StageInfo>();
		foldout_stages = new List<string>();

		// IsSubclassOf leaves out the base Stage type itself, so it never gets a command name.
		foreach (Type type in typeof(ScenarioStages).GetNestedTypes()) {
			if (!type.IsSubclassOf(typeof(Stage))) {
				continue;
			}

			StageInfo.StageCreator creator = _GetStaticDelegate<StageInfo.StageCreator>(type, "Create");
			if (creator == null) {
				continue;
			}

			// These two hooks are optional; a class without them stores null in its StageInfo.
			Action on_scenario_init = _GetStaticDelegate<Action>(type, "OnScenarioInit");
			Action on_level_was_loaded = _GetStaticDelegate<Action>(type, "OnLevelWasLoaded");

			foreach (object attr in type.GetCustomAttributes(true)) {
				StageAttribute stage_attr = attr as StageAttribute;
				if (stage_attr == null) {
					continue;
				}

				StageInfo info = new StageInfo();
				info.Creator = creator;
				info.OnScenarioInit = on_scenario_init;
				info.OnLevelWasLoaded = on_level_was_loaded;
				info.CmdName = stage_attr.CmdName;
				info.Foldout = stage_attr.Foldout;

				stage_infos.Add(info.CmdName, info);

				if (info.Foldout) {
					foldout_stages.Add(info.CmdName);
				}
			}
		}
	}

	/// <summary>
	/// One registry record per command name, holding the delegates found on the stage class and the
	/// flags copied from its attribute.
	/// </summary>
	public class StageInfo
	{
		/// <summary>
		/// Signature every stage's static Create must have: it receives the parent stage and the
		/// script entry and returns the stage after Setup has run.
		/// </summary>
		public delegate Stage StageCreator(Stage stage, ScenarioEntry source);

		public string CmdName = "";

		public StageCreator Creator;

		public Action OnScenarioInit;

		public Action OnLevelWasLoaded;

		public bool Foldout;
	}

	/// <summary>
	/// AllowMultiple lets one stage class register under several command names, as Stage_Anim does
	/// for its anim0 variants.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class StageAttribute : Attribute
	{
		public string CmdName { get; private set; }

		public bool Foldout { get; private set; }

		public StageAttribute(string name, bool foldout = false)
		{
			CmdName = name;
			Foldout = foldout;
		}
	}

	/// <summary>
	/// Base of all commands. A bare new Stage() is a no-op that starts finished, since is_finished
	/// defaults to true and Update does nothing; ParseStage returns one for skipped, assignment and
	/// unknown lines.
	/// </summary>
	public class Stage
	{
		public ScenarioPlayer scenario_player;

		public ScenarioThread scenario_thread;

		public Stage parent_stage;

		public ScenarioEntry source;

		/// <summary>
		/// Stays true for a bare Stage; Setup sets it to false whenever a source entry is given.
		/// </summary>
		public bool is_finished = true;

		/// <summary>
		/// Keys are the literal tokens that appear in script text, brackets included (for example
		/// "[n]"), because PremodifyData replaces them by plain text search.
		/// </summary>
		public Dictionary<string, string> substitutes;

		/// <summary>
		/// Object variables use curly-brace keys such as "{cam}". PremodifyData and SubstituteObj
		/// look for these keys inside script lines.
		/// </summary>
		public Dictionary<string, UnityEngine.Object> obj_substitutes;

		//====================================
		// var access
		//====================================
		public string GetVar(string name, string dflt = "", bool add_brackets = false)
		{
			// A missing dictionary and a missing key both give dflt. With add_brackets, a lookup
			// of "x" searches for "[x]".
			if (substitutes == null) {
				return dflt;
			}

			if (add_brackets) {
				name = "[" + name + "]";
			}

			string result;
			if (!substitutes.TryGetValue(name, out result)) {
				return dflt;
			}

			return result;
		}

		/// <summary>
		/// Values are stored as text and parsed on each read: "12" gives 12, while "1.5" or "abc"
		/// fall back to dflt because int.TryParse rejects them.
		/// </summary>
		public int GetIntVar(string name, int dflt = 0, bool add_brackets = false)
		{
			if (substitutes == null) {
				return dflt;
			}

			if (add_brackets) {
				name = "[" + name + "]";
			}

			string value;
			if (!substitutes.TryGetValue(name, out value)) {
				return dflt;
			}

			int n;
			if (!int.TryParse(value, out n)) {
				return dflt;
			}

			return n;
		}

		/// <summary>
		/// float.TryParse uses the current culture, matching SetFloatVar's ToString, so values
		/// round-trip within one culture.
		/// </summary>
		public float GetFloatVar(string name, float dflt = 0, bool add_brackets = false)
		{
			if (substitutes == null) {
				return dflt;
			}

			if (add_brackets) {
				name = "[" + name + "]";
			}

			string value;
			if (!substitutes.TryGetValue(name, out value)) {
				return dflt;
			}

			float f;
			if (!float.TryParse(value, out f)) {
				return dflt;
			}

			return f;
		}

		/// <summary>
		/// Booleans are stored as integer text: "0" reads false and any other integer reads true.
		/// "true" is not an integer, so it falls back to dflt.
		/// </summary>
		public bool GetBoolVar(string name, bool dflt = false, bool add_brackets = false)
		{
			if (substitutes == null) {
				return dflt;
			}

			if (add_brackets) {
				name = "[" + name + "]";
			}

			string value;
			if (!substitutes.TryGetValue(name, out value)) {
				return dflt;
			}

			int n;
			if (!int.TryParse(value, out n)) {
				return dflt;
			}

			return (n != 0);
		}

		public UnityEngine.Object GetObjVar(string name, UnityEngine.Object dflt = null, bool add_brackets = false)
		{
			// Object lookups add curly braces instead of square brackets, so "cam" becomes
			// "{cam}".
			if (obj_substitutes == null) {
				return dflt;
			}

			if (add_brackets) {
				name = "{" + name + "}";
			}

			UnityEngine.Object result;
			if (!obj_substitutes.TryGetValue(name, out result)) {
				return dflt;
			}

			return result;
		}

		/// <summary>
		/// The dictionary is created here only when it is null. A dictionary created this way
		/// belongs to this stage alone, because sharing comes only from Setup copying the parent's
		/// reference.
		/// </summary>
		public void SetVar(string name, string v, bool add_brackets = false)
		{
			if (add_brackets) {
				name = "[" + name + "]";
			}

			if (substitutes == null) {
				substitutes = new Dictionary<string, string>();
			}

			substitutes[name] = v;
		}

		/// <summary>
		/// Stored as text so PremodifyData can paste the value into later script lines.
		/// </summary>
		public void SetIntVar(string name, int v, bool add_brackets = false)
		{
			if (add_brackets) {
				name = "[" + name + "]";
			}

			if (substitutes == null) {
				substitutes = new Dictionary<string, string>();
			}

			substitutes[name] = v.ToString();
		}

		/// <summary>
		/// ToString uses the current culture, the same one the float parsers read back with.
		/// </summary>
		public void SetFloatVar(string name, float v, bool add_brackets = false)
		{
			if (add_brackets) {
				name = "[" + name + "]";
			}

			if (substitutes == null) {
				substitutes = new Dictionary<string, string>();
			}

			substitutes[name] = v.ToString();
		}

		/// <summary>
		/// Writes "1" or "0", which GetBoolVar and a one-argument "if" both read as numbers.
		/// </summary>
		public void SetBoolVar(string name, bool v, bool add_brackets = false)
		{
			if (add_brackets) {
				name = "[" + name + "]";
			}

			if (substitutes == null) {
				substitutes = new Dictionary<string, string>();
			}

			substitutes[name] = (v ? 1 : 0).ToString();
		}

		/// <summary>
		/// Uses curly-brace keys, matching GetObjVar and the "{...}" tokens in script lines.
		/// </summary>
		public void SetObjVar(string name, UnityEngine.Object v, bool add_brackets = false)
		{
			if (add_brackets) {
				name = "{" + name + "}";
			}

			if (obj_substitutes == null) {
				obj_substitutes = new Dictionary<string, UnityEngine.Object>();
			}

			obj_substitutes[name] = v;
		}


		//====================================
		// virtual functions
		//====================================
		public Stage Setup(Stage stage, ScenarioEntry source)
		{
			// Copies the parent's dictionary references, not their contents. Later writes through
			// SetVar therefore reach the parent and its other children, unless a caller such as
			// the macro branch of ParseStage swaps in new dictionaries afterwards. Each Create
			// calls this before Init.
			parent_stage = stage;

			if (stage != null) {
				substitutes = stage.substitutes;
				obj_substitutes = stage.obj_substitutes;
				scenario_player = stage.scenario_player;
				scenario_thread = stage.scenario_thread;
			}

			this.source = source;
			// A stage without a source entry starts finished. Otherwise it runs until Init or
			// Update marks it done.
			is_finished = source == null;
			return this;
		}

		/// <summary>
		/// Called once by ParseStage right after Create, with the command word and the remaining
		/// words. Commands that act at once set is_finished here.
		/// </summary>
		public virtual void Init(string cmd_name, string[] args)
		{
		}

		/// <summary>
		/// Called every frame by the owning Stage_Nested while this stage is unfinished. The first
		/// call comes in the same frame as Init.
		/// </summary>
		public virtual void Update()
		{
		}

		/// <summary>
		/// Stage_Nested forwards this only to its current child.
		/// </summary>
		public virtual void OnGUI()
		{
		}

		/// <summary>
		/// Resolves an entry's object. The first local object variable whose key occurs anywhere in
		/// the entry text wins; then the global ones are checked; failing both, the entry's own
		/// obj_data is used. When several keys occur, dictionary enumeration order decides.
		/// </summary>
		public UnityEngine.Object SubstituteObj(ScenarioEntry entry)
		{
			foreach (var sv in obj_substitutes) {
				if (entry.val_data.Contains(sv.Key)) {
					return sv.Value;
				}
			}

			foreach (var sv in ScenarioPlayer.global_obj_vars) {
				if (entry.val_data.Contains(sv.Key)) {
					return sv.Value;
				}
			}

			return entry.obj_data;
		}

		//====================================
		// iteration
		//====================================
		public T MainObject<T>() where T : class
		{
			// Null when the resolved object is not a T; no component lookup is done here.
			return SubstituteObj(source) as T;
		}

		/// <summary>
		/// Yields the objects of this stage's own entry first, then those of each subentry in
		/// order, each expanded through IterateGroup. Enumeration is lazy, so objects are resolved
		/// as the caller iterates. With use_group false, group holders are passed through instead
		/// of being replaced by their children.
		/// </summary>
		public IEnumerable<T> GatherObjects<T>(bool include_this = true, bool include_nested = true, bool use_group = true) where T : class
		{
			if (source == null) {
				yield break;
			}

			if (include_this) {
				foreach (T elem in IterateGroup<T>(SubstituteObj(source), use_group)) {
					yield return elem;
				}
			}

			if (include_nested) {
				List<ScenarioEntry> subentries = source.subentries;

				for (int i = 0; i < subentries.Count; i++) {
					foreach (T elem in IterateGroup<T>(SubstituteObj(subentries[i]), use_group)) {
						yield return elem;
					}
				}
			}
		}

		/// <summary>
		/// Finds a Transform for obj, whether obj is a Transform, a GameObject or a Component. When
		/// that transform carries a GameObjectGroup and use_group is set, it yields each filtered
		/// child in obj's place. A yielded element is null when no conversion to T applies.
		/// </summary>
		public IEnumerable<T> IterateGroup<T>(UnityEngine.Object obj, bool use_group = true) where T : class
		{
			if (obj == null) {
				yield break;
			}

			Transform tfm = obj as Transform;
			if (tfm == null) {
				GameObject gameobj = obj as GameObject;
				if (gameobj != null) {
					tfm = gameobj.transform;
				}
			}
			if (tfm == null) {
				Component component = obj as Component;
				if (component != null) {
					tfm = component.transform;
				}
			}

			if (tfm != null && use_group) {
				GameObjectGroup obj_group = tfm.GetComponent<GameObjectGroup>();

				if (obj_group != null) {
					// obj is passed as null so the conversion starts from the child transform
					// instead of the group holder.
					foreach (Transform child in obj_group.FilteredChildren()) {
						yield return ObjOrTfmTo<T>(null, child);
					}
					yield break;
				}
			}

			yield return ObjOrTfmTo<T>(obj, tfm);
		}

		/// <summary>
		/// Tries, in order: obj itself, the transform, its GameObject, then a component of type T
		/// on it. For example, T = AudioSource with a GameObject that has one returns the component
		/// through GetComponent. It returns null when none of these fit.
		/// </summary>
		private T ObjOrTfmTo<T>(UnityEngine.Object obj, Transform tfm) where T : class
		{
			T result = obj as T;
			if (result != null) {
				return result;
			}
			result = tfm as T;
			if (result != null) {
				return result;
			}
			result = tfm.gameObject as T;
			if (result != null) {
				return result;
			}
			result = tfm.GetComponent(typeof(T)) as T;
			if (result != null) {
				return result;
			}
			return null;
		}


		//====================================
		// arg parsing
		//====================================
		protected string ArgAt(string[] args, int i, string def_val = "")
		{
			// Positional argument i, or def_val when args is null or i is past the end.
			if (args == null) {
				return def_val;
			}

			if (args == null || i >= args.Length) {
				return def_val;
			}

			return args[i];
		}

		/// <summary>
		/// ArgAt is called without a default, so a missing argument becomes "" and fails to parse,
		/// giving def_val. A range such as "2:5" gives a random int.
		/// </summary>
		protected int IntArgAt(string[] args, int i, int def_val = 0)
		{
			return ParseIntDefault(ArgAt(args, i), def_val);
		}

		/// <summary>
		/// Accepts a range such as "0.5:2", which gives a random value in that span.
		/// </summary>
		protected float FloatArgAt(string[] args, int i, float def_val = 0)
		{
			string ws = ArgAt(args, i);
			float f;
			if (ParseFloat(ws, out f)) {
				return f;
			}
			return def_val;
		}

		/// <summary>
		/// Returns the value of the first "name=value" argument. The "=" is part of the prefix, so
		/// FindArg(args, "T") matches "T=3" but not "T0=3".
		/// </summary>
		protected string FindArg(string[] args, string name, string def_val = "")
		{
			if (args == null) {
				return def_val;
			}

			string fullname = name + "=";
			for (int i = 0; i < args.Length; i++) {
				string vws = args[i];

				if (vws.StartsWith(fullname)) {
					return vws.Substring(fullname.Length);
				}
			}

			return def_val;
		}

		protected int FindIntArg(string[] args, string name, int def_val = 0)
		{
			return ParseIntDefault(FindArg(args, name), def_val);
		}

		protected float FindFloatArg(string[] args, string name, float def_val = 0)
		{
			return ParseFloatDefault(FindArg(args, name), def_val);
		}

		/// <summary>
		/// Same range syntax as ParseInt, with def_val on failure.
		/// </summary>
		protected int ParseIntDefault(string ws, int def_val = 0)
		{
			int n;
			if (ParseInt(ws, out n)) {
				return n;
			}
			return def_val;
		}

		/// <summary>
		/// Accepts either a plain integer or "a:b", which yields a random integer between a and b
		/// inclusive. "3:7" calls Random.Range(3, 8), whose int form excludes the upper bound;
		/// reversed "7:3" is reordered to the same range. "4:x" gives 4, while "x:4" fails.
		/// </summary>
		protected bool ParseInt(string ws, out int result)
		{
			int colon = ws.IndexOf(":");
			if (colon == -1) {
				return int.TryParse(ws, out result);
			}
			else {
				string min_ws = ws.Substring(0, colon);
				string max_ws = ws.Substring(colon + 1);
				result = 0;
				int min;
				if (!int.TryParse(min_ws, out min)) {
					return false;
				}
				result = min;
				int max;
				if (!int.TryParse(max_ws, out max)) {
					return true; //< first number was successfully parsed, ignore second one
				}
				min = Mathf.Min(min, max);
				// result still holds the first number here, because min was overwritten on the
				// line above.
				max = Mathf.Max(result, max);
				result = UnityEngine.Random.Range(min, max + 1);
				return true;
			}
		}

		protected float ParseFloatDefault(string ws, float def_val = 0)
		{
			float f;
			if (ParseFloat(ws, out f)) {
				return f;
			}
			return def_val;
		}

		/// <summary>
		/// Like ParseInt, but a float range "a:b" is handed to Random.Range(a, b) as written,
		/// without reordering or widening the upper end.
		/// </summary>
		protected bool ParseFloat(string ws, out float result)
		{
			int colon = ws.IndexOf(":");
			if (colon == -1) {
				return float.TryParse(ws, out result);
			}
			else {
				string min_ws = ws.Substring(0, colon);
				string max_ws = ws.Substring(colon + 1);
				result = 0;
				float min;
				if (!float.TryParse(min_ws, out min)) {
					return false;
				}
				result = min;
				float max;
				if (!float.TryParse(max_ws, out max)) {
					return true; //< first number was successfully parsed, ignore second one
				}
				result = UnityEngine.Random.Range(min, max);
				return true;
			}
		}

		/// <summary>
		/// Exact whole-word search starting at i0. An out-of-range i0, including any i0 on an empty
		/// array, gives false. Callers pass 1 to skip a leading positional argument such as an
		/// animation name.
		/// </summary>
		protected bool ArgsContain(string[] args, string key, int i0 = 0)
		{
			if (args == null) {
				return false;
			}

			if (i0 < 0 || i0 >= args.Length) {
				return false;
			}

			return Array.IndexOf(args, key, i0) != -1;
		}

		public void AssignVariable(string source_data, ScenarioEntry source)
		{
			// Uses the entry's raw obj_data, not the object a variable in its text would resolve
			// to.
			AssignVariable(source_data, source.obj_data);
		}

		/// <summary>
		/// Handles "key := value". A key ending in "$" writes to the stage-local dictionaries,
		/// otherwise to the player's globals. A "{name}" key stores an object. A value beginning
		/// with "=" (written ":==") stores literal text. Anything else is evaluated as arithmetic.
		/// The text must contain ":=", which every caller checks first.
		/// </summary>
		public void AssignVariable(string source_data, UnityEngine.Object obj)
		{
			int index = source_data.IndexOf(":=");
			string key = source_data.Substring(0, index).Trim();
			string v = source_data.Substring(index + 2);

			var vars = ScenarioPlayer.global_vars;
			var obj_vars = ScenarioPlayer.global_obj_vars;

			// "x$ := 5" stores under key "x" in this stage's shared substitutes instead of the
			// globals.
			if (key.EndsWith("$")) {
				key = key.Substring(0, key.Length - 1).Trim();
				vars = substitutes;
				obj_vars = obj_substitutes;
			}

			// Object assignment. If obj is a GameObject and a path is given, the path is
			// normalised to "/path/" and the child found by FindPartial is stored instead. "{door}
			// := Hinge" looks up "/Hinge/" under obj and stores null when nothing matches. With an
			// empty value, obj itself is stored.
			if (key.StartsWith("{") && key.EndsWith("}")) {
				GameObject gameobj = obj as GameObject;

				if (gameobj != null) {
					v = v.Trim();
					if (!string.IsNullOrEmpty(v)) {
						if (!v.StartsWith("/")) {
							v = "/" + v;
						}
						if (!v.EndsWith("/")) {
							v += "/";
						}

						Transform tfm = ObjectUtils.FindPartial(gameobj.transform, v);
						obj = (tfm != null) ? tfm.gameObject : null;
					}
				}

				obj_vars[key] = obj;
			}
			else if (v.StartsWith("=")) {
				// "a :== b c" stores "b c": the extra '=' is cut off and the rest is trimmed.
				v = v.Substring(1);
				vars[key] = v.Trim();
			}
			else {
				// Arithmetic over space-separated tokens, evaluated strictly left to right with no
				// precedence. "2 + 3 * 4" goes 2, then 5, then 20. A leading operator works
				// against zero, so "- 5" gives -5.
				v = v.Trim();
				bool process_math = false;
				string current_op = "";
				double old_value = 0;
				double value = 0;

				string[] tokens = v.Split(' ');
				for (int i = 0; i < tokens.Length; i++) {
					string var_value = tokens[i];

					// An operator token sets the pending operation. An empty token from two
					// adjacent spaces also passes this test, because every string contains the
					// empty string, and it clears the pending operation.
					if ("+-*/".Contains(var_value)) {
						current_op = var_value;
						continue;
					}
					// Non-numeric tokens are kept in place. They survive only when no operator is
					// ever applied.
					if (!TryParseNumber(ref var_value, ref value)) {
						tokens[i] = var_value;
						continue;
					}

					if (current_op == "+") {
						value = old_value + value;
						process_math = true;
					}
					else if (current_op == "-") {
						value = old_value - value;
						process_math = true;
					}
					else if (current_op == "*") {
						value = old_value * value;
						process_math = true;
					}
					else if (current_op == "/") {
						value = old_value / value;
						process_math = true;
					}

					old_value = value;
					tokens[i] = var_value;
				}

				// Once any operation has run, the whole value becomes the number and text tokens
				// are dropped. Otherwise the tokens are joined again, with numbers rewritten, so
				// "pick 1:3" becomes something like "pick 2".
				if (process_math) {
					v = value.ToString();
				}
				else {
					v = string.Join(" ", tokens);
				}

				vars[key] = v;
			}
		}

		/// <summary>
		/// A token containing "." goes through ParseFloat, anything else through ParseInt. A range
		/// therefore resolves to one random number here, and on success the token is rewritten to
		/// that number's text.
		/// </summary>
		private bool TryParseNumber(ref string var_value, ref double result)
		{
			if (var_value.Contains(".")) {
				float v;
				if (ParseFloat(var_value, out v)) {
					var_value = v.ToString();
					result = v;
					return true;
				}
			}
			else {
				int v;
				if (ParseInt(var_value, out v)) {
					var_value = v.ToString();
					result = v;
					return true;
				}
			}
			return false;
		}
	}


	//====================================
	// control
	//====================================
	[StageAttribute("if", true)]
	[StageAttribute("nested", true)]
	public class Stage_Nested : Stage
	{
		/// <summary>
		/// Any line containing a double quote character is skipped whole.
		/// </summary>
		private const string ignore_entry_symbol = "\"";
		/// <summary>
		/// These three symbols act only as the last word of a line; DetectExitMode checks for them.
		/// </summary>
		private const string continue_symbol = "<";
		private const string break_symbol = ">";
		private const string return_symbol = "^";

		/// <summary>
		/// Index into source.subentries of the line currently running. Setting it to
		/// subentries_count ends the current pass.
		/// </summary>
		public int stage_id = 0;
		/// <summary>
		/// Current child; null means the next Update parses the line at stage_id.
		/// </summary>
		private Stage stage;

		/// <summary>
		/// Passes still to run. "nested 3" runs three passes. A negative count is never decremented
		/// to zero, so that loop ends only by break, return or a goto jump.
		/// </summary>
		private int loop_count = 1;

		/// <summary>
		/// 0 for none, 1 for continue, 2 for break. It is set by this stage's own DetectExitMode or
		/// pushed up from a child "if" by PropagateExitMode.
		/// </summary>
		private int exit_mode = 0;
		private bool is_if = false;

		//====================================
		// constructor
		//====================================
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			// Every stage class has a Create of this shape; GatherStages binds it to
			// StageInfo.Creator.
			return new Stage_Nested().Setup(stage, source);
		}

		/// <summary>
		/// For "if", the body runs only when the condition holds, because a false result leaves the
		/// stage finished before any line is parsed. One argument is true when it is a nonzero
		/// number. Three arguments form "a op b". Any other argument count is false.
		/// </summary>
		public override void Init(string cmd_name, string[] args)
		{
			if (cmd_name == "if") {
				is_if = true;
				bool evaluation_result = false;

				if (args.Length == 1) {
					evaluation_result = (ParseFloatDefault(args[0]) != 0);
				}
				else if (args.Length == 3) {
					string a = args[0];
					string op = args[1];
					string b = args[2];

					switch (op) {
						case "=="://string compare
							evaluation_result = (a == b);
							break;
						case "!="://string compare
							evaluation_result = (a != b);
							break;
						case "="://number compare
							evaluation_result = (ParseFloatDefault(a) == ParseFloatDefault(b));
							break;
						case "<>"://number compare
							evaluation_result = (ParseFloatDefault(a) != ParseFloatDefault(b));
							break;
						case "<"://number compare
							evaluation_result = (ParseFloatDefault(a) < ParseFloatDefault(b));
							break;
						case "<="://number compare
							evaluation_result = (ParseFloatDefault(a) <= ParseFloatDefault(b));
							break;
						case ">"://number compare
							evaluation_result = (ParseFloatDefault(a) > ParseFloatDefault(b));
							break;
						case ">="://number compare
							evaluation_result = (ParseFloatDefault(a) >= ParseFloatDefault(b));
							break;
						default:
							evaluation_result = false;
							break;
					}
				}

				is_finished = !evaluation_result;
			}
			else {
				// Plain "nested": the first argument is the loop count, defaulting to 1, and
				// ranges such as "2:4" are allowed.
				loop_count = IntArgAt(args, 0, 1);

				string goto_label = FindArg(args, "thread");

				// "thread=label" detaches this stage as the root of a new thread that starts by
				// seeking that label. ParseStage in the parent then sees a different thread and
				// moves on without waiting for it.
				if (!string.IsNullOrEmpty(goto_label)) {
					parent_stage = null;
					scenario_thread = new ScenarioThread(goto_label, this);
					scenario_player.threads.Add(scenario_thread);
				}
			}
		}

		/// <summary>
		/// Each frame, this runs the current child. Every child that finishes at once is chained
		/// straight into the next line within the same frame, until one needs more frames. A pass
		/// ends when the lines run out or an exit symbol cuts it short. The loop count then decides
		/// whether to start over.
		/// </summary>
		public override void Update()
		{
			if (is_finished) {
				return;
			}

			// An empty body finishes at once.
			if (source.subentries_count == 0) {
				is_finished = true;
				return;
			}

			// Return in progress: each nested level on the thread finishes, and the root, whose
			// parent_stage is null, clears the flag once it is reached.
			if (scenario_thread.stop_scenario) {
				if (parent_stage == null) {
					scenario_thread.stop_scenario = false;
				}
				stage_id = source.subentries_count;
				is_finished = true;
				return;
			}

			if (stage == null) {
				stage = ParseStage(source, stage_id);
			}

			while (stage != null) {
				stage.Update();

				if (!stage.is_finished) {
					break;
				}

				// Once the child that carried an exit symbol has finished, stage_id jumps to the
				// end. The increment below then makes ParseStage return null and ends the pass.
				// Break and return also zero the loop count.
				if (exit_mode != 0 || scenario_thread.stop_scenario) {
					stage_id = source.subentries_count;
					if (exit_mode != 1) { //< continue -> don't want to break loop, just end current stage
						loop_count = 0;
					}
					exit_mode = 0;
				}

				stage_id++;
				stage = ParseStage(source, stage_id);
			}

			if (stage == null) {
				bool has_label = !string.IsNullOrEmpty(scenario_thread.goto_label);
				bool loop_stage_on_goto = scenario_thread.goto_loop;
				bool is_root = (parent_stage == null);

				if (has_label && is_root && loop_stage_on_goto) {
					stage_id = 0;
				}
				else {
					// "nested 2" takes loop_count 2 to 1 and runs again, then 1 to 0 and finishes.
					// A count already at 0 after a break also finishes here.
					if (loop_count > 0) {
						loop_count--;
					}

					if (loop_count == 0) {
						is_finished = true;
					}

					if (!is_finished) {
						stage_id = 0;
					}
				}
			}
		}

		/// <summary>
		/// Only the current child gets OnGUI; finished or empty stages draw nothing.
		/// </summary>
		public override void OnGUI()
		{
			if (is_finished) {
				return;
			}

			if (source.subentries_count == 0) {
				return;
			}

			if (stage != null) {
				stage.OnGUI();
			}
		}


		/// <summary>
		/// Whitespace set used to split lines into words; Stage_Touch reuses it for its subentries.
		/// </summary>
		internal static char[] delimiters = new char[] { ' ', '\r', '\n', '\t' };

		/// <summary>
		/// Pastes values into the line by plain text replacement, local variables first so they win
		/// over globals: with "[n]" set to "3", "wait [n]" becomes "wait 3". Any object-variable
		/// key found is blanked out and becomes the entry's obj_data; this changes the
		/// ScenarioEntry itself, and the last match wins. Leftover "{...}" tokens are blanked so
		/// they do not become arguments.
		/// </summary>
		private string PremodifyData(string source_data, ScenarioEntry source)
		{
			foreach (var sv in substitutes) {
				source_data = source_data.Replace(sv.Key, sv.Value);
			}
			foreach (var sv in ScenarioPlayer.global_vars) {
				source_data = source_data.Replace(sv.Key, sv.Value);
			}
			foreach (var sv in obj_substitutes) {
				if (source_data.Contains(sv.Key)) {
					source_data = source_data.Replace(sv.Key, " ");
					source.obj_data = sv.Value;
				}
			}
			foreach (var sv in ScenarioPlayer.global_obj_vars) {
				if (source_data.Contains(sv.Key)) {
					source_data = source_data.Replace(sv.Key, " ");
					source.obj_data = sv.Value;
				}
			}

			source_data = obj_subs_regex.Replace(source_data, " ");

			return source_data;
		}

		/// <summary>
		/// Matches one brace pair with no braces inside it.
		/// </summary>
		static Regex obj_subs_regex = new Regex("\\{[^{}]*\\}");
		/// <summary>
		/// Matches one parenthesised span with no parentheses inside, so a single Replace strips
		/// only innermost pairs: "a (b (c) d)" keeps its outer pair.
		/// </summary>
		static Regex comments_regex = new Regex("\\([^()]*\\)");

		/// <summary>
		/// Comment stripping happens only when the player enables bracket comments; trimming comes
		/// with it.
		/// </summary>
		private string RemoveComments(string source_data)
		{
			if (scenario_player.UseBracketComments) {
				source_data = comments_regex.Replace(source_data, " ").Trim();
			}
			return source_data;
		}


		/// <summary>
		/// Only an "if" pushes its exit mode up. The parent always receives it, but passes it
		/// further only if it is itself an "if". Continue and break therefore reach the nearest
		/// enclosing non-if nested stage, through any number of ifs.
		/// </summary>
		private void PropagateExitMode()
		{
			if (!is_if) {
				return;
			}

			Stage_Nested nested_stage = parent_stage as Stage_Nested;

			if (nested_stage == null) {
				return;
			}

			nested_stage.exit_mode = exit_mode;
			nested_stage.PropagateExitMode();
		}

		/// <summary>
		/// Checks the last word, or the command word when there are no arguments. It then removes
		/// the symbol. "print done &gt;" runs "print done" and breaks. A lone "&gt;" blanks the
		/// command, so only a no-op stage is created.
		/// </summary>
		private void DetectExitMode(ref string stage_type, ref string[] stage_args)
		{
			if (stage_args == null) {
				return;
			}

			string last_arg = stage_type;
			if (stage_args.Length > 0) {
				last_arg = stage_args[stage_args.Length - 1];
			}

			switch (last_arg) {
				case continue_symbol:
					exit_mode = 1;
					PropagateExitMode();
					break;
				case break_symbol:
					exit_mode = 2;
					PropagateExitMode();
					break;
				case return_symbol:
					scenario_thread.stop_scenario = true;
					break;
			}

			if (exit_mode != 0 || scenario_thread.stop_scenario) {
				if (stage_args.Length > 0) {
					Array.Resize(ref stage_args, stage_args.Length - 1);
				}
				else {
					stage_type = string.Empty;
				}
			}
		}

		/// <summary>
		/// Turns line id into a stage. It returns null past the end, which Update treats as the end
		/// of a pass.
		/// </summary>
		private Stage ParseStage(ScenarioEntry parent, int id)
		{
			if (id < 0 || id >= parent.subentries_count) {
				return null;
			}

			ScenarioEntry entry = parent.subentries[id];
			string source_data = entry.val_data.Trim();

			if (source_data.Contains(ignore_entry_symbol)) {
				return new Stage(); //< ignore entry
			}

			int assign_index = source_data.IndexOf(":=");
			const int assign_len = 2;

			// Only the text after ":=" is substituted, so the key on the left is not replaced by
			// its own current value.
			if (assign_index != -1) {
				assign_index += assign_len;
				string source_data0 = source_data.Substring(0, assign_index);
				string source_data1 = source_data.Substring(assign_index);
				source_data = source_data0 + PremodifyData(source_data1, entry);
			}
			else {
				source_data = PremodifyData(source_data, entry);
			}

			// Kept for the trace log, before comments are removed.
			string source_data_orig = source_data;

			source_data = RemoveComments(source_data);

			// While a goto label is pending, lines are skipped as no-ops. The exceptions are a
			// line starting with the label and a space, which runs without the label; the bare
			// label line, which is consumed; and nested lines, which still run so the search can
			// go down into them. With label "L1", "L1 print hi" runs "print hi" and clears the
			// label.
			if (!string.IsNullOrEmpty(scenario_thread.goto_label)) {
				if (source_data.StartsWith(scenario_thread.goto_label + " ")) {
					source_data = source_data.Substring(scenario_thread.goto_label.Length + 1);
					scenario_thread.goto_label = string.Empty;
				}
				else if (source_data == scenario_thread.goto_label) {
					scenario_thread.goto_label = string.Empty;
					return new Stage();
				}
				else if (!source_data.StartsWith("nested ") && source_data != "nested") {
					return new Stage();
				}
			}

			if (scenario_player.PrintTrace) {
				DebugGUI.LogTag = scenario_thread.tag;
				if (Debug.isDebugBuild) {
					Debug.Log(MgUnityExtension.AddTime(source_data_orig));
				}
			}

			// Assignments run after the goto check, so a labelled assignment line is also found by
			// a jump.
			if (assign_index != -1) {
				AssignVariable(source_data, entry);
				return new Stage();
			}

			string[] stage_parts = source_data.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
			string stage_type = string.Empty;
			string[] stage_args = null;

			if (stage_parts != null && stage_parts.Length > 0) {
				stage_type = stage_parts[0];

				stage_args = new string[stage_parts.Length - 1];
				Array.Copy(stage_parts, 1, stage_args, 0, stage_parts.Length - 1);

				// Done before the lookup, so the trailing symbol is not passed to the command as
				// an argument.
				DetectExitMode(ref stage_type, ref stage_args);

				StageInfo stage_info;
				if (StageInfos.TryGetValue(stage_type, out stage_info)) {
					Stage stage = stage_info.Creator(this, entry);
					stage.Init(stage_type, stage_args);
					// Init moved the stage to another thread (nested thread=). A finished
					// placeholder is returned so this stage does not also run it.
					if (stage.scenario_thread != scenario_thread) {
						return new Stage(); //< stage change thread
					}
					return stage;
				}

				ScenarioEntry macro_entry;
				// A macro call runs the macro's stored entry as a nested stage. It gets new
				// dictionaries for its parameters and for the caller's objects, replacing the ones
				// Setup shared, so the macro's local variables do not leak into the caller.
				if (Stage_Macro.macros.TryGetValue(stage_type, out macro_entry)) {
					Stage macro_stage = Stage_Nested.Create(this, macro_entry);
					macro_stage.substitutes = BuildSubstitutes(macro_entry, stage_args);
					macro_stage.obj_substitutes = BuildObjSubstitutes(entry);
					return macro_stage;
				}
			}

			// Unknown commands and blank lines become no-ops.
			return new Stage();
		}

		/// <summary>
		/// Words after "macro name" on the definition line are the parameters, each optionally
		/// "param=default". Call argument i fills parameter i, else the default, else "". With
		/// "macro greet [who] [n]=2", the call "greet Bob" gives [who]=Bob and [n]=2.
		/// </summary>
		static Dictionary<string, string> BuildSubstitutes(ScenarioEntry source, string[] stage_args)
		{
			string[] sub_names = source.val_data.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
			string[] substitutes = new string[sub_names.Length - 2];
			Array.Copy(sub_names, 2, substitutes, 0, sub_names.Length - 2);

			var result = new Dictionary<string, string>();

			for (int i = 0; i < substitutes.Length; i++) {
				string[] pair = substitutes[i].Split('=');
				string var = pair[0].Trim();

				string val = string.Empty;
				if (i < stage_args.Length) {
					val = stage_args[i];
				}
				else if (pair.Length > 1) {
					val = pair[1];
				}

				result.Add(var, val);
			}

			return result;
		}

		/// <summary>
		/// "{}" maps to the calling entry's object, and each subentry of the call maps its trimmed
		/// text to its object. Two subentries with the same text make Add throw.
		/// </summary>
		static Dictionary<string, UnityEngine.Object> BuildObjSubstitutes(ScenarioEntry source)
		{
			var result = new Dictionary<string, UnityEngine.Object>();

			result.Add("{}", source.obj_data);

			List<ScenarioEntry> subentries = source.subentries;

			for (int i = 0; i < subentries.Count; i++) {
				ScenarioEntry subentry = subentries[i];
				result.Add(subentry.val_data.Trim(), subentry.obj_data);
			}

			return result;
		}
	}


	/// <summary>
	/// Registered as a foldout, so IsStageFoldout reports it like "if" and "nested".
	/// </summary>
	[StageAttribute("macro", true)]
	public class Stage_Macro : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_Macro().Setup(stage, source);
		}

		/// <summary>
		/// Static and shared by every player and thread; a later definition with the same name
		/// replaces the earlier one.
		/// </summary>
		public static Dictionary<string, ScenarioEntry> macros = new Dictionary<string, ScenarioEntry>();

		/// <summary>
		/// Only records this entry, whose subentries form the body, under the first argument. The
		/// body runs later, when ParseStage meets the name as a command. A missing or empty name
		/// registers nothing.
		/// </summary>
		public override void Init(string cmd_name, string[] args)
		{
			if (args != null && args.Length > 0) {
				string macro_name = args[0];

				if (!string.IsNullOrEmpty(macro_name)) {
					if (macros.ContainsKey(macro_name)) {
						macros.Remove(macro_name);
					}

					macros.Add(macro_name, source);
				}
			}

			is_finished = true;
		}//Init
	}//Stage_Macro


	[StageAttribute("print", false)]
	public class Stage_Print : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_Print().Setup(stage, source);
		}

		/// <summary>
		/// Prints the arguments, followed by the hierarchy path of a GameObject or the ToString of
		/// any other resolved object. LogTag is set even when the debug-build check suppresses the
		/// log.
		/// </summary>
		public override void Init(string cmd_name, string[] args)
		{
			string msg = string.Join(" ", args);

			UnityEngine.Object obj = MainObject<UnityEngine.Object>();

			if (obj != null) {
				if (msg.Length > 0) {
					msg += " ";
				}

				GameObject gameobj = obj as GameObject;
				if (gameobj != null) {
					msg += Beldero.Utils.ObjectUtils.HierarchyPath(gameobj.transform);
				}
				else {
					msg += obj.ToString();
				}
			}

			DebugGUI.LogTag = scenario_thread.tag;
			if (Debug.isDebugBuild) {
				Debug.Log(msg);
			}

			is_finished = true;
		}//Init
	}//Stage_Print


	[StageAttribute("goto", false)]
	public class Stage_Goto : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_Goto().Setup(stage, source);
		}

		/// <summary>
		/// "loop" anywhere after the label sets the loop flag. The jump itself happens later, in
		/// ParseStage's label scan.
		/// </summary>
		public override void Init(string cmd_name, string[] args)
		{
			if (args.Length > 0) {
				string label_name = args[0];

				bool goto_loop = ArgsContain(args, "loop", 1);

				// A label made of a digit-free prefix, a range "a:b" and a digit-free suffix is
				// resolved to one random label: "step1:3" becomes "step1", "step2" or "step3".
				Match m = Regex.Match(label_name, "^([^0-9]*)([0-9]+:[0-9]+)([^0-9]*)$");
				if (m.Success) {
					label_name = m.Groups[1].Value + ParseIntDefault(m.Groups[2].Value) + m.Groups[3].Value;
				}

				scenario_thread.SetGoto(label_name, goto_loop);
			}

			is_finished = true;
		}//Init
	}//Stage_Goto


	[StageAttribute("wait", false)]
	public class Stage_Wait : Stage
	{
		/// <summary>
		/// Time.time when Init ran; the wait counts scaled game time.
		/// </summary>
		private float start_time = 0;
		private float delay = 0;

		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_Wait().Setup(stage, source);
		}

		/// <summary>
		/// First argument is the delay in seconds; a range "1:2" gives a random delay and a missing
		/// value gives 0.
		/// </summary>
		public override void Init(string cmd_name, string[] args)
		{
			delay = FloatArgAt(args, 0);
			start_time = UnityEngine.Time.time;
		}

		public override void Update()
		{
			// The comparison is strict, and the first Update runs in the same frame as Init, so
			// even "wait 0" lasts until a later frame.
			if (UnityEngine.Time.time > start_time + delay) {
				is_finished = true;
			}
		}
	}//Stage_Wait


	[StageAttribute("send", false)]
	public class Stage_Send : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_Send().Setup(stage, source);
		}

		/// <summary>
		/// Calls SendMessage with the first argument as the method name and the second as its
		/// string argument ("" when absent) on every gathered GameObject. Without a name, nothing
		/// is sent.
		/// </summary>
		public override void Init(string cmd_name, string[] args)
		{
			string msg_name = ArgAt(args, 0);

			if (!string.IsNullOrEmpty(msg_name)) {
				string msg_arg = ArgAt(args, 1);
				foreach (GameObject go in GatherObjects<GameObject>(true, true)) {
					go.SendMessage(msg_name, msg_arg);
				}
			}

			is_finished = true;
		}
	}//Stage_Send


	[StageAttribute("gccollect", false)]
	public class Stage_GCCollect : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_GCCollect().Setup(stage, source);
		}

		/// <summary>
		/// Finishes within Init; the three calls run in the order shown.
		/// </summary>
		public override void Init(string cmd_name, string[] args)
		{
			Beldero.Utils.RuntimeAssets.GCCollect();
			GC.Collect();
			Resources.UnloadUnusedAssets();

			is_finished = true;
		}//Init
	}//Stage_GCCollect


	[StageAttribute("pressbtn", false)]
	public class Stage_PressBtn : Stage
	{
		/// <summary>
		/// Real user input setting saved by Init and restored by Update.
		/// </summary>
		private bool prev_UserInput;

		private int update_counter = 0;

		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_PressBtn().Setup(stage, source);
		}

		/// <summary>
		/// Emulates a click on the SpriteGUIWidget of the main object, sets mouse button 0 down on
		/// the emulator and turns real user input off. Without an object or widget, the stage stays
		/// finished and does nothing.
		/// </summary>
		public override void Init(string cmd_name, string[] args)
		{
			is_finished = true;

			GameObject gameobj = MainObject<GameObject>();

			if (gameobj == null) {
				return;
			}

			SpriteGUIWidget sprite_widget = gameobj.GetComponent<SpriteGUIWidget>();

			if (sprite_widget == null) {
				return;
			}

			Beldero.Utils.MonoBehaviourSingleton<SpriteGUIController>.Instance.EmulateMouseCollision(sprite_widget, MgUnityExtension.MouseTouch.MouseButton);

			MouseEmulator mouse_emu = Beldero.Utils.MonoBehaviourSingleton<MouseEmulator>.Instance;

			mouse_emu.SetButton(0, true);
			mouse_emu.SetButtonDelta(0, 1);
			prev_UserInput = mouse_emu.UserInput;
			mouse_emu.UserInput = false;

			is_finished = false;
		}

		public override void Update()
		{
			if (is_finished) {
				return;
			}

			update_counter++;

			// The first Update comes in the same frame as Init and the second in the next frame,
			// so real input stays off across one frame boundary before being restored.
			if (update_counter > 1) {
				MouseEmulator mouse_emu = Beldero.Utils.MonoBehaviourSingleton<MouseEmulator>.Instance;
				mouse_emu.UserInput = prev_UserInput;
				is_finished = true;
			}
		}
	}//Stage_Pressbtn


	[StageAttribute("show", false)]
	[StageAttribute("hide", false)]
	public class Stage_ShowHide : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_ShowHide().Setup(stage, source);
		}

		/// <summary>
		/// "show" enables and "hide" disables. "all" plus the named integers NB and B (both default
		/// 1) are passed to EnableAllComponents for each gathered GameObject.
		/// </summary>
		public override void Init(string cmd_name, string[] args)
		{
			bool all_components = ArgsContain(args, "all");
			bool include_nested = FindIntArg(args, "NB", 1) != 0;
			bool include_this = FindIntArg(args, "B", 1) != 0;

			bool enabled = cmd_name == "show";

			foreach (GameObject go in GatherObjects<GameObject>()) {
				Beldero.Utils.ObjectUtils.EnableAllComponents(go, enabled, all_components, include_nested, include_this);
			}

			is_finished = true;
		}//Init
	}//Stage_ShowHide


	[StageAttribute("setactive", false)]
	public class Stage_SetActive : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_SetActive().Setup(stage, source);
		}

		public override void Init(string cmd_name, string[] args)
		{
			// "setactive" with no argument activates; "setactive 0" deactivates every gathered
			// GameObject.
			bool enabled = IntArgAt(args, 0, 1) != 0;

			foreach (GameObject go in GatherObjects<GameObject>()) {
				go.SetActive(enabled);
			}

			is_finished = true;
		}//Init
	}//Stage_SetActive


	[StageAttribute("syncto", false)]
	public class Stage_SyncTo : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_SyncTo().Setup(stage, source);
		}

		/// <summary>
		/// "gametime" or "realtime" picks the sync clock, with gametime winning if both are given.
		/// "sound=name" picks the AudioSource on the main camera's child "name" or "Audio:name".
		/// The current SyncTime is then published as the global "[Time.time]".
		/// </summary>
		public override void Init(string cmd_name, string[] args)
		{
			bool gametime = ArgsContain(args, "gametime");
			bool realtime = ArgsContain(args, "realtime");
			string playsound = FindArg(args, "sound", string.Empty);
			bool playsound_on = !string.IsNullOrEmpty(playsound);

			if (gametime) {
				ScenarioPlayer.SyncTimeRealtime = false;
			}
			else if (realtime) {
				ScenarioPlayer.SyncTimeRealtime = true;
			}

			if (playsound_on) {
				Camera cam = Camera.main;
				if (cam != null) {
					Transform sound_tfm = cam.transform.Find(playsound);
					if (sound_tfm == null) {
						sound_tfm = cam.transform.Find("Audio:" + playsound);
					}
					if (sound_tfm != null) {
						ScenarioPlayer.SyncTimeSound = sound_tfm.GetComponent<AudioSource>();
					}
				}
			}

			ScenarioPlayer.SetFloatVar("[Time.time]", ScenarioPlayer.SyncTime, false);

			is_finished = true;
		}//Init

		public static void OnScenarioInit()
		{
		}
	}//Stage_SyncTo


	[StageAttribute("timescale", false)]
	public class Stage_TimeScale : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_TimeScale().Setup(stage, source);
		}

		/// <summary>
		/// First argument becomes Time.timeScale. A missing or bad value gives 0, which stops
		/// scaled time.
		/// </summary>
		public override void Init(string cmd_name, string[] args)
		{
			UnityEngine.Time.timeScale = FloatArgAt(args, 0, 0f);
			is_finished = true;
		}//Init

		/// <summary>
		/// GatherStages stores this and the OnLevelWasLoaded hook below in StageInfo; both restore
		/// normal speed.
		/// </summary>
		public static void OnScenarioInit()
		{
			UnityEngine.Time.timeScale = 1;
		}

		public static void OnLevelWasLoaded()
		{
			UnityEngine.Time.timeScale = 1;
		}
	}//Stage_TimeScale


	[StageAttribute("animspeed", false)]
	public class Stage_Animspeed : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_Animspeed().Setup(stage, source);
		}

		public override void Init(string cmd_name, string[] args)
		{
			// Missing or bad argument gives 0, like timescale.
			ScenarioUtils.AnimSpeed = FloatArgAt(args, 0, 0f);
			is_finished = true;
		}//Init

		/// <summary>
		/// Reset hook stored in StageInfo by GatherStages, restoring the default of 1.
		/// </summary>
		public static void OnScenarioInit()
		{
			ScenarioUtils.AnimSpeed = 1;
		}

		public static void OnLevelWasLoaded()
		{
			ScenarioUtils.AnimSpeed = 1;
		}
	}//Stage_Animspeed


	[StageAttribute("soundvolume", false)]
	public class Stage_Soundvolume : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_Soundvolume().Setup(stage, source);
		}

		public override void Init(string cmd_name, string[] args)
		{
			// Missing or bad argument gives 0.
			ScenarioUtils.SoundVolume = FloatArgAt(args, 0, 0f);
			is_finished = true;
		}//Init

		/// <summary>
		/// Reset hook stored in StageInfo by GatherStages, restoring the default of 1.
		/// </summary>
		public static void OnScenarioInit()
		{
			ScenarioUtils.SoundVolume = 1;
		}

		public static void OnLevelWasLoaded()
		{
			ScenarioUtils.SoundVolume = 1;
		}
	}//Stage_Soundvolume


	[StageAttribute("anim0", false)]
	[StageAttribute("anim0p", false)]
	[StageAttribute("anim0r", false)]
	[StageAttribute("anim0s", false)]
	[StageAttribute("anim0pr", false)]
	[StageAttribute("anim0ps", false)]
	[StageAttribute("anim0rs", false)]
	[StageAttribute("anim", false)]
	public class Stage_Anim : Stage
	{
		/// <summary>
		/// Set once no animation is playing; the pause before the next pass is then timed.
		/// </summary>
		private bool all_anims_finished = false;

		private List<AnimBasic> anims = new List<AnimBasic>();
		/// <summary>
		/// Time.time at which the pause after a finished pass ends.
		/// </summary>
		private float interloop_time;

		private string anim_name = "";
		/// <summary>
		/// Passes left, decremented by Update after each pass.
		/// </summary>
		private int loops = 1;

		private string speed_arg = "";
		private string time_arg = "";
		private string pause_arg = "";
		private string time_start_arg = "";

		/// <summary>
		/// Absolute sync time at which playback should end, or -1 when T1 was not given.
		/// </summary>
		private float endtime = -1;

		private string sound_volume_arg = "";
		private bool align_sound = true;

		private bool reset_position = false;
		private bool reset_rotation = false;
		private bool reset_scale = false;

		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_Anim().Setup(stage, source);
		}

		/// <summary>
		/// The command suffix picks what ResetController moves: "anim0" resets all three, "anim0pr"
		/// position and rotation only. Named arguments are L (loops), S (speed), T (duration), P
		/// (pause), From (start time), V (volume), and T0/T1 for sync timing.
		/// </summary>
		public override void Init(string cmd_name, string[] args)
		{
			if (cmd_name == "anim0") {
				reset_position = true;
				reset_rotation = true;
				reset_scale = true;
			}
			else if (cmd_name.StartsWith("anim0")) {
				string reset_args = cmd_name.Substring("anim0".Length);
				reset_position = reset_args.Contains("p");
				reset_rotation = reset_args.Contains("r");
				reset_scale = reset_args.Contains("s");
			}

			anim_name = ArgAt(args, 0);

			// L below zero clamps to 0, and 0 still plays one pass, because Update finishes once
			// the count is 0.
			loops = Mathf.Max(FindIntArg(args, "L", 1), 0);
			speed_arg = FindArg(args, "S");
			time_arg = FindArg(args, "T");
			pause_arg = FindArg(args, "P");
			time_start_arg = FindArg(args, "From");

			string time_id0 = FindArg(args, "T0");
			float time_scale0 = FindFloatArg(args, "T0_scale", 1);
			string time_id1 = FindArg(args, "T1");
			float time_scale1 = FindFloatArg(args, "T1_scale", 1);

			// T1 makes the animation end at t0 + t1 in sync time. With SyncTime 10, "T0=8 T1=4"
			// gives endtime 12. Without T0, t0 defaults to the current SyncTime. The scales
			// multiply the parsed values: "T0=2 T0_scale=4" gives t0 = 8.
			if (!string.IsNullOrEmpty(time_id1)) {
				float sync_time = ScenarioPlayer.SyncTime;
				float t0 = ParseFloatDefault(time_id0, sync_time / time_scale0) * time_scale0;
				float t1 = ParseFloatDefault(time_id1, (sync_time - t0) / time_scale1) * time_scale1;
				endtime = t0 + t1;
			}

			sound_volume_arg = FindArg(args, "V");
			align_sound = FindIntArg(args, "align_sound", 1) != 0;

			// Flags are searched from index 1 so the animation name cannot match them.
			bool silent = ArgsContain(args, "silent", 1);
			bool async = ArgsContain(args, "async", 1);
			bool stop = ArgsContain(args, "stop", 1);

			WrapMode wrapMode = WrapMode.Default;
			bool override_wrapmode = true;

			// Loop, pingpong and clampforever keep playing indefinitely and force async, so the
			// stage finishes at once instead of waiting in Update.
			if (ArgsContain(args, "loop", 1)) {
				wrapMode = WrapMode.Loop;
				async = true;
			}
			else if (ArgsContain(args, "pingpong", 1)) {
				wrapMode = WrapMode.PingPong;
				async = true;
			}
			else if (ArgsContain(args, "clamp", 1) || ArgsContain(args, "once", 1)) {
				wrapMode = WrapMode.Once;
			}
			else if (ArgsContain(args, "clampforever", 1)) {
				wrapMode = WrapMode.ClampForever;
				async = true;
			}
			else if (ArgsContain(args, "default", 1)) {
				wrapMode = WrapMode.Default;
			}
			else {
				// Only without a wrap keyword can "stop" take effect below.
				override_wrapmode = false;
				wrapMode = WrapMode.Default;
			}

			foreach (GameObject go in GatherObjects<GameObject>()) {
				AnimBasic anim = AnimBasic.Create(go, anim_name);

				if (anim == null) {
					continue;
				}

				// "silent" enables just the animation component; otherwise all components of the
				// object are enabled through ObjectUtils.
				if (silent) {
					anim.enabled = true;
				}
				else {
					ObjectUtils.EnableAllComponents(go, true, false);
				}

				if (stop && !override_wrapmode) {
					anim.Stop();
					continue;
				}

				anim.wrapMode = wrapMode;

				anims.Add(anim);
			}

			ResetController();

			if (!stop) {
				PlayWithSpeed();
			}

			// Async and stop finish immediately; otherwise Update waits for playback, loops and
			// pauses.
			if (async || stop) {
				is_finished = true;
			}
		}

		/// <summary>
		/// Speed comes from the first of: sync end time, T duration, or S times the global
		/// AnimSpeed. Timed cases set use_timescale for AnimBasic. Speed is clamped to ±1000. It
		/// then plays the sound named like the animation, passing the longest duration, with
		/// speed's sign, when align_sound is on.
		/// </summary>
		private void PlayWithSpeed()
		{
			bool use_timescale = false;
			float speed = 1;
			if (endtime >= 0) {
				float sync_time = ScenarioPlayer.SyncTime;
				// Speed equals passes per second still remaining: 2 loops with endtime 4 s ahead
				// give 0.5. If endtime has already passed, the tiny floor turns the division into
				// a huge speed that the clamp below limits to 1000.
				speed = Mathf.Max(loops, 1) / Mathf.Max(endtime - sync_time, 1.4e-43f);
				use_timescale = true;
			}
			else if (!string.IsNullOrEmpty(time_arg)) {
				// T is a duration, so "T=2" gives speed 0.5.
				speed = 1 / ParseFloatDefault(time_arg, 1);
				use_timescale = true;
			}
			else {
				speed = ParseFloatDefault(speed_arg, 1) * ScenarioUtils.AnimSpeed;
			}
			if (Mathf.Abs(speed) > 1000) {
				speed = 1000 * Mathf.Sign(speed);
			}

			float? time_start = null;
			if (!string.IsNullOrEmpty(time_start_arg)) {
				// From uses 1 when its text does not parse.
				time_start = ParseFloatDefault(time_start_arg, 1);
			}

			float length = 0;

			for (int i = 0; i < anims.Count; i++) {
				AnimBasic anim = anims[i];

				anim.Play(speed, use_timescale);

				if (time_start != null) {
					anim.time = time_start.Value;
				}

				if (use_timescale) {
					length = Mathf.Max(length, Mathf.Abs(1 / speed));
				}
				else {
					length = Mathf.Max(length, anim.length / Mathf.Abs(speed));
				}
			}

			length *= Mathf.Sign(speed);

			float volume = ParseFloatDefault(sound_volume_arg, 1);

			if (align_sound) {
				ScenarioUtils.PlaySound(anim_name, volume, length, true);
			}
			else {
				ScenarioUtils.PlaySound(anim_name, volume);
			}
		}

		/// <summary>
		/// Moves each animated object's parent to the object's current world position and rotation,
		/// and copies its local scale to the parent. It then zeroes the object's local pose, so the
		/// next pass starts from where the previous one ended. Objects without a parent are left
		/// alone.
		/// </summary>
		private void ResetController()
		{
			if (!reset_position && !reset_rotation && !reset_scale) {
				return;
			}

			for (int i = 0; i < anims.Count; i++) {
				AnimBasic anim = anims[i];

				Transform anim_tfm = anim.transform;
				Transform anim_parent = anim_tfm.parent;

				if (anim_parent == null) {
					continue;
				}

				if (reset_position) {
					anim_parent.position = anim_tfm.position;
					anim_tfm.localPosition = Vector3.zero;
				}

				if (reset_rotation) {
					anim_parent.rotation = anim_tfm.rotation;
					anim_tfm.localRotation = Quaternion.identity;
				}

				if (reset_scale) {
					anim_parent.localScale = anim_tfm.localScale;
					anim_tfm.localScale = Vector3.one;
				}
			}
		}

		/// <summary>
		/// Waits until no animation is playing, then waits P seconds, then resets, uses up one loop
		/// and replays or finishes. P is parsed again on every pass, so a range gives a different
		/// pause each time. An empty animation list counts as finished at once.
		/// </summary>
		public override void Update()
		{
			if (is_finished) {
				return;
			}

			if (!all_anims_finished) {
				bool animsPlaying = false;

				for (int i = 0; i < anims.Count; i++) {
					AnimBasic anim = anims[i];
					animsPlaying |= anim.isPlaying;
				}

				if (!animsPlaying) {
					all_anims_finished = true;
					interloop_time = Time.time + ParseFloatDefault(pause_arg);
				}
			}

			if (all_anims_finished && Time.time >= interloop_time) {
				ResetController();

				if (loops > 0) {
					loops--;
				}

				if (loops == 0) {
					is_finished = true;
				}
				else {
					PlayWithSpeed();
					all_anims_finished = false;
				}
			}
		}
	}//Stage_Anim


	[StageAttribute("sound", false)]
	public class Stage_Sound : Stage
	{
		/// <summary>
		/// Source returned by ScenarioUtils.PlaySound; null means nothing started playing.
		/// </summary>
		private AudioSource audio_source;
		/// <summary>
		/// Playback point, in passes through the clip, that the stage waits for: 1.5 means halfway
		/// through the second pass. Below zero, the stage does not wait.
		/// </summary>
		private float sync_time = -1;

		/// <summary>
		/// Normalised play position seen last frame; a smaller value now means the clip wrapped.
		/// </summary>
		private float prev_time;
		private float loop_time;
		private int loop_counter;

		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_Sound().Setup(stage, source);
		}

		/// <summary>
		/// Plays the entry's AudioClip if it resolves to one, otherwise the sound named by the
		/// first argument. T here is passed as a speed with use_timescale set, unlike anim where T
		/// is inverted. It finishes at once unless "sync=" is given and a source started.
		/// </summary>
		public override void Init(string cmd_name, string[] args)
		{
			AudioClip sound_clip = MainObject<AudioClip>();
			string sound_name = ArgAt(args, 0);
			float volume = FindFloatArg(args, "V", 1);

			string sound_speed_arg = FindArg(args, "S");
			string sound_time_arg = FindArg(args, "T");
			string sound_time_start_arg = FindArg(args, "From");
			string time_sync_arg = FindArg(args, "sync");

			sync_time = ParseFloatDefault(time_sync_arg, -1);

			bool loop = ArgsContain(args, "loop", 1);

			bool use_timescale = false;
			float speed = 1f;
			if (!string.IsNullOrEmpty(sound_time_arg)) {
				speed = ParseFloatDefault(sound_time_arg, 1);
				use_timescale = true;
			}
			else {
				speed = ParseFloatDefault(sound_speed_arg, 1);
				speed *= ScenarioUtils.AnimSpeed;
			}

			float? time_start = null;
			if (!string.IsNullOrEmpty(sound_time_start_arg)) {
				time_start = ParseFloatDefault(sound_time_start_arg, 1);
			}

			if (sound_clip == null) {
				audio_source = ScenarioUtils.PlaySound(sound_name, volume, speed, use_timescale, loop, time_start);
			}
			else {
				audio_source = ScenarioUtils.PlaySound(sound_clip, volume, speed, use_timescale, loop, time_start);
			}

			is_finished = (sync_time < 0 || audio_source == null);
		}

		/// <summary>
		/// Tracks progress as completed loops plus the normalised position. It publishes the
		/// elapsed seconds as "[SoundSyncTime]" on the thread's root stage and finishes once
		/// progress passes sync_time or playback stops.
		/// </summary>
		public override void Update()
		{
			if (is_finished) {
				return;
			}

			if (audio_source == null) {
				is_finished = true;
				return;
			}

			if (!audio_source.isPlaying) {
				is_finished = true;
			}

			// Normalised position from 0 to 1, so with loop_counter 1 and time01 0.5 the loop_time
			// below is 1.5.
			float time01 = audio_source.time / audio_source.clip.length;

			if (!audio_source.loop && time01 == 1) {
				is_finished = true;
			}

			if (time01 < prev_time) {
				loop_counter++;
			}
			prev_time = time01;

			loop_time = loop_counter + time01;

			scenario_thread.root_stage.SetFloatVar("[SoundSyncTime]", loop_time * audio_source.clip.length);

			if (loop_time > sync_time) {
				is_finished = true;
			}
		}
	}//Stage_Sound


	[StageAttribute("soundfade", false)]
	public class Stage_SoundFade : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_SoundFade().Setup(stage, source);
		}

		/// <summary>
		/// Looks up the main camera's child named by the first argument, or "Audio:" plus that
		/// name. It passes the result, which may be null, to SoundFader.SetFade with the second
		/// argument as the value.
		/// </summary>
		public override void Init(string cmd_name, string[] args)
		{
			Camera cam = Camera.main;

			if (cam == null) {
				return;
			}

			string name = ArgAt(args, 0);
			Transform tfm = cam.transform.Find(name);
			if (tfm == null) {
				tfm = cam.transform.Find("Audio:" + name);
			}

			SoundFader.SetFade(tfm, FloatArgAt(args, 1));

			is_finished = true;
		}
	}//Stage_SoundFade


	[StageAttribute("destroy", false)]
	public class Stage_Destroy : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_Destroy().Setup(stage, source);
		}

		/// <summary>
		/// With no argument, destroys every gathered object. With a child path, destroys only the
		/// child found by Transform.Find under each gathered GameObject. Object.Destroy takes
		/// effect at the end of the frame.
		/// </summary>
		public override void Init(string cmd_name, string[] args)
		{
			string sub_object_name = ArgAt(args, 0, string.Empty);

			if (string.IsNullOrEmpty(sub_object_name)) {
				foreach (UnityEngine.Object obj in GatherObjects<UnityEngine.Object>()) {
					if (obj != null) {
						UnityEngine.Object.Destroy(obj);
					}
				}
			}
			else {
				foreach (GameObject go in GatherObjects<GameObject>()) {
					Transform found = go.transform.Find(sub_object_name);
					if (found != null) {
						UnityEngine.Object.Destroy(found.gameObject);
					}
				}
			}

			is_finished = true;
		}
	}//Stage_Destroy


	[StageAttribute("parent", true)]
	public class Stage_Parent : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_Parent().Setup(stage, source);
		}

		/// <summary>
		/// Re-parents the subentries' objects, not the main one since include_this is false, under
		/// the main object, or to the scene root when there is none.
		/// </summary>
		public override void Init(string cmd_name, string[] args)
		{
			GameObject main_obj = MainObject<GameObject>();
			Transform main_tfm = null;
			if (main_obj != null) {
				main_tfm = main_obj.transform;
			}

			foreach (GameObject go in GatherObjects<GameObject>(false, true)) {
				go.transform.parent = main_tfm;
			}

			is_finished = true;
		}
	}//Stage_Parent


	[StageAttribute("getparent", true)]
	public class Stage_GetParent : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_GetParent().Setup(stage, source);
		}

		/// <summary>
		/// Stores the parent GameObject of the main object, or null, in the object variable
		/// "{name}" from the first argument. A second argument of 0 writes to the parent stage's
		/// shared dictionary instead of the globals.
		/// </summary>
		public override void Init(string cmd_name, string[] args)
		{
			GameObject this_obj = MainObject<GameObject>();

			string var_name = ArgAt(args, 0, string.Empty);
			bool global = (IntArgAt(args, 1, 1) != 0);

			Transform this_transform = this_obj != null ? this_obj.transform : null;
			Transform this_parent = this_transform != null ? this_transform.parent : null;
			GameObject this_parent_obj = this_parent != null ? this_parent.gameObject : null;
			if (global) {
				ScenarioPlayer.SetObjVar(var_name, this_parent_obj, true);
			}
			else {
				parent_stage.SetObjVar(var_name, this_parent_obj, true);
			}

			is_finished = true;
		}
	}//Stage_GetParent


	[StageAttribute("getscenario", true)]
	public class Stage_GetScenario : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_GetScenario().Setup(stage, source);
		}

		/// <summary>
		/// Stores the player's own GameObject in "{name}". Scope is chosen as in getparent: a
		/// second argument of 0 keeps it local.
		/// </summary>
		public override void Init(string cmd_name, string[] args)
		{
			string var_name = ArgAt(args, 0, string.Empty);
			bool global = (IntArgAt(args, 1, 1) != 0);

			GameObject scenario_obj = scenario_player.gameObject;

			if (global) {
				ScenarioPlayer.SetObjVar(var_name, scenario_obj, true);
			}
			else {
				parent_stage.SetObjVar(var_name, scenario_obj, true);
			}

			is_finished = true;
		}
	}//Stage_GetScenario


	[StageAttribute("clone", true)]
	public class Stage_Clone : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_Clone().Setup(stage, source);
		}

		/// <summary>
		/// The first argument holds letter flags P, R, S, N, T, L and A for what to copy;
		/// "children" parents each clone under its destination. Each subentry supplies
		/// destinations, with groups expanded. Without "children", each destination is replaced by
		/// a clone of the main object and then destroyed.
		/// </summary>
		public override void Init(string cmd_name, string[] args)
		{
			string copy_args = ArgAt(args, 0, string.Empty);

			bool copy_position = copy_args.Contains("P");
			bool copy_rotation = copy_args.Contains("R");
			bool copy_scale = copy_args.Contains("S");
			bool copy_name = copy_args.Contains("N");
			bool copy_tag = copy_args.Contains("T");
			bool copy_layer = copy_args.Contains("L");
			bool copy_anim = copy_args.Contains("A");
			bool copy_children = ArgsContain(args, "children");

			var destinations = new List<GameObject>();
			var extra_substitutions = new List<string>();

			for (int i = 0; i < source.subentries.Count; i++) {
				ScenarioEntry entry = source.subentries[i];

				UnityEngine.Object obj = entry.obj_data;

				string data = entry.val_data.Trim();

				// Assignment subentries use their raw object, so their text is kept for the
				// AssignVariable call after cloning rather than used for lookup.
				if (!data.Contains(":=")) {
					obj = SubstituteObj(entry);
				}

				int old_count = destinations.Count;

				foreach (GameObject go in IterateGroup<GameObject>(obj)) {
					destinations.Add(go);
				}

				// Now the number of destinations this subentry added, so each gets its own copy of
				// the subentry text.
				old_count = destinations.Count - old_count;

				for (int j = 0; j < old_count; j++) {
					extra_substitutions.Add(data);
				}
			}

			GameObject main_gameobj = MainObject<GameObject>();

			for (int i = 0; i < destinations.Count; i++) {
				GameObject destination_obj = destinations[i];
				string subst_str = extra_substitutions[i];

				// Each destination gets its own clone of the main object.
				GameObject instance_obj = UnityEngine.Object.Instantiate<GameObject>(main_gameobj);

				if (copy_name) {
					instance_obj.name = destination_obj.name;
				}
				else {
					instance_obj.name = main_gameobj.name;
				}

				if (copy_tag) {
					instance_obj.tag = destination_obj.tag;
				}

				if (copy_layer) {
					instance_obj.layer = destination_obj.layer;
				}

				// Copies animation clips by name onto the clone, creating an Animation if needed.
				// An Animator is added with the destination's settings only when the clone has
				// none.
				if (copy_anim) {
					Animation inst_anim = instance_obj.GetComponent<Animation>();
					Animation dest_anim = destination_obj.GetComponent<Animation>();
					if (dest_anim != null) {
						if (inst_anim == null) {
							inst_anim = instance_obj.AddComponent<Animation>();
							inst_anim.animatePhysics = dest_anim.animatePhysics;
							inst_anim.cullingType = dest_anim.cullingType;
							inst_anim.playAutomatically = dest_anim.playAutomatically;
							inst_anim.wrapMode = dest_anim.wrapMode;
						}

						foreach (AnimationState anim_state in dest_anim) {
							inst_anim.AddClip(dest_anim[anim_state.name].clip, anim_state.name);
						}
					}

					Animator inst_animator = instance_obj.GetComponent<Animator>();
					Animator dest_animator = destination_obj.GetComponent<Animator>();
					if (dest_animator != null && inst_animator == null) {
						inst_animator = instance_obj.AddComponent<Animator>();
						inst_animator.updateMode = dest_animator.updateMode;
						inst_animator.applyRootMotion = dest_animator.applyRootMotion;
						inst_animator.avatar = dest_animator.avatar;
						inst_animator.bodyPosition = dest_animator.bodyPosition;
						inst_animator.bodyRotation = dest_animator.bodyRotation;
						inst_animator.cullingMode = dest_animator.cullingMode;
						inst_animator.fireEvents = dest_animator.fireEvents;
						inst_animator.rootPosition = dest_animator.rootPosition;
						inst_animator.rootRotation = dest_animator.rootRotation;
						inst_animator.speed = dest_animator.speed;
					}
				}

				Transform instance_tfm = instance_obj.transform;
				Transform destination_tfm = destination_obj.transform;

				// As a child, P, R and S reset the clone's local pose to identity instead of
				// copying it.
				if (copy_children) {
					instance_tfm.parent = destination_tfm;
					if (copy_position) {
						instance_tfm.localPosition = Vector3.zero;
					}
					if (copy_rotation) {
						instance_tfm.localRotation = Quaternion.identity;
					}
					if (copy_scale) {
						instance_tfm.localScale = Vector3.one;
					}
				}
				else {
					instance_tfm.parent = destination_tfm.parent;
					if (copy_position) {
						instance_tfm.localPosition = destination_tfm.localPosition;
					}
					if (copy_rotation) {
						instance_tfm.localRotation = destination_tfm.localRotation;
					}
					if (copy_scale) {
						instance_tfm.localScale = destination_tfm.localScale;
					}
					UnityEngine.Object.Destroy(destination_obj);
				}

				// "{c} :=" on the subentry stores the clone in {c}, because AssignVariable
				// receives the clone as its object.
				if (subst_str.Contains(":=")) {
					AssignVariable(subst_str, instance_obj);
				}
			}

			is_finished = true;
		}
	}//Stage_Clone


	[StageAttribute("filter", false)]
	public class Stage_Filter : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_Filter().Setup(stage, source);
		}

		/// <summary>
		/// Parses name=, tag=, layers=, children=, inverse=, regex= and path=, and sets only the
		/// filters that were given on each GameObjectGroup found. use_group is false so the group
		/// components themselves are returned rather than their children.
		/// </summary>
		public override void Init(string cmd_name, string[] args)
		{
			string name = null;
			string tag = null;
			LayerMask? layers = null;

			bool? children = null;
			bool? inverse = null;
			bool? regex = null;
			bool? path = null;

			for (int i = 0; i < args.Length; i++) {
				string item = args[i];

				if (item.StartsWith("name=")) {
					name = item.Substring("name=".Length);
				}
				else if (item.StartsWith("tag=")) {
					tag = item.Substring("tag=".Length);
				}
				else if (item.StartsWith("layers=")) {
					string arg_value = item.Substring("layers=".Length);
					string[] layer_names = arg_value.Split('+');
					for (int j = 0; j < layer_names.Length; j++) {
						// "layers=Default+Water" ORs one bit per named layer into the mask; <<
						// binds tighter than |.
						layers = (layers ?? 0) | 1 << LayerMask.NameToLayer(layer_names[j]);
					}
				}
				else if (item.StartsWith("children=")) {
					string arg_value = item.Substring("children=".Length);
					children = (ParseIntDefault(arg_value, 0) != 0);
				}
				else if (item.StartsWith("inverse=")) {
					string arg_value = item.Substring("inverse=".Length);
					inverse = (ParseIntDefault(arg_value, 0) != 0);
				}
				else if (item.StartsWith("regex=")) {
					string arg_value = item.Substring("regex=".Length);
					regex = (ParseIntDefault(arg_value, 0) != 0);
				}
				else if (item.StartsWith("path=")) {
					string arg_value = item.Substring("path=".Length);
					path = (ParseIntDefault(arg_value, 0) != 0);
				}
			}

			foreach (GameObjectGroup grp in GatherObjects<GameObjectGroup>(true, true, false)) {
				if (name != null) {
					grp.FilterName = name;
				}
				if (tag != null) {
					grp.FilterTag = tag;
				}
				if (layers != null) {
					grp.FilterLayers = layers.Value;
				}
				if (children != null) {
					grp.FilterChildren = children.Value;
				}
				if (inverse != null) {
					grp.FilterInverse = inverse.Value;
				}
				if (regex != null) {
					grp.FilterRegex = regex.Value;
				}
				if (path != null) {
					grp.FilterPath = path.Value;
				}
			}

			is_finished = true;
		}
	}


	[StageAttribute("throw_error", false)]
	public class Stage_Throw_Error : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_Throw_Error().Setup(stage, source);
		}

		/// <summary>
		/// Throws with the first argument as the message, or "throw_error" when absent, from inside
		/// ParseStage's Init call.
		/// </summary>
		public override void Init(string cmd_name, string[] args)
		{
			throw new Exception(ArgAt(args, 0, "throw_error"));
		}
	}


	[StageAttribute("animdev", false)]
	public class Stage_AnimDev : Stage
	{
		private Stage_Anim anim;

		/// <summary>
		/// -1 until the screen ratio is first checked; the result is then kept.
		/// </summary>
		private static int _devIs4_3 = -1;
		/// <summary>
		/// Portrait screens with width/height above 0.74 count (768x1024 is 0.75, giving 1), as do
		/// landscape screens below 1.48 (1024x768 is 1.33, giving 1; 1920x1080 is 1.78, giving 0).
		/// </summary>
		public static int devIs4_3
		{
			get
			{
				if (_devIs4_3 >= 0) {
					return _devIs4_3;
				}

				float ratio = (float)Screen.width / (float)Screen.height;
				if (Screen.height > Screen.width) {
					_devIs4_3 = (ratio > 0.74f) ? 1 : 0;
				}
				else {
					_devIs4_3 = (ratio < 1.48f) ? 1 : 0;
				}

				return _devIs4_3;
			}
		}

		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_AnimDev().Setup(stage, source);
		}

		/// <summary>
		/// On matching screens, appends a suffix to the animation name in the args array. It then
		/// runs an ordinary "anim" stage with the same parent and entry.
		/// </summary>
		public override void Init(string cmd_name, string[] args)
		{
			if (args == null) {
				return;
			}

			if (devIs4_3 == 1 && args.Length > 0) {
				args[0] = args[0] + "_ipad";
			}

			anim = (Stage_Anim)Stage_Anim.Create(parent_stage, source);
			anim.Init("anim", args);
		}

		public override void OnGUI()
		{
		}

		/// <summary>
		/// Forwards to the inner anim stage and takes over its finished state.
		/// </summary>
		public override void Update()
		{
			anim.Update();
			is_finished = anim.is_finished;
		}
	}


	[StageAttribute("components_add", false)]
	public class Stage_Components_Add : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_Components_Add().Setup(stage, source);
		}

		/// <summary>
		/// Each argument is a component type name; a type already present by that name is skipped.
		/// Type.GetType without an assembly-qualified name looks only in the calling assembly and
		/// the core library, and an unresolved name adds nothing.
		/// </summary>
		public override void Init(string cmd_name, string[] args)
		{
			foreach (GameObject gameObj in GatherObjects<GameObject>(true, true)) {
				for (int i = 0; i < args.Length; i++) {
					string component_name = args[i];

					Component cm = gameObj.GetComponent(component_name);
					if (cm != null) {
						continue;
					}

					Type type = Type.GetType(component_name, false, false);
					if (type != null) {
						gameObj.AddComponent(type);
					}
				}
			}

			is_finished = true;
		}
	}


	[StageAttribute("components_remove", false)]
	public class Stage_Components_Remove : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_Components_Remove().Setup(stage, source);
		}

		/// <summary>
		/// Destroys the component GetComponent finds for each named type on every gathered
		/// GameObject; names that are not found are skipped.
		/// </summary>
		public override void Init(string cmd_name, string[] args)
		{
			foreach (GameObject gameObj in GatherObjects<GameObject>(true, true)) {
				for (int i = 0; i < args.Length; i++) {
					string component_name = args[i];

					Component cm = gameObj.GetComponent(component_name);
					if (cm == null) {
						continue;
					}

					UnityEngine.Object.Destroy(cm);
				}
			}

			is_finished = true;
		}
	}


	[StageAttribute("components_disable", false)]
	[StageAttribute("components_enable", false)]
	public class Stage_Components_Enable : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_Components_Enable().Setup(stage, source);
		}

		/// <summary>
		/// "components_enable" enables and "components_disable" disables, going by the command
		/// suffix.
		/// </summary>
		public override void Init(string cmd_name, string[] args)
		{
			bool enable = cmd_name.EndsWith("enable");

			foreach (GameObject gameObj in GatherObjects<GameObject>(true, true)) {
				for (int i = 0; i < args.Length; i++) {
					string component_name = args[i];

					Component cm = gameObj.GetComponent(component_name);
					if (cm == null) {
						continue;
					}

					ObjectUtils.SetComponentEnabled(cm, enable);
				}
			}

			is_finished = true;
		}
	}


	[StageAttribute("touch", true)]
	public class Stage_Touch : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_Touch().Setup(stage, source);
		}

		/// <summary>
		/// Clears the touch variable ("[touch]" unless var= is given), then sets it true if this
		/// frame's press hits the entry's objects. Each subentry line can give its own var=, alpha=
		/// and "all". "cam=name" takes a camera from an object variable, where a local value
		/// overrides the global one.
		/// </summary>
		public override void Init(string cmd_name, string[] args)
		{
			Camera cam = Camera.main;

			string cam_name = FindArg(args, "cam");
			if (!string.IsNullOrEmpty(cam_name)) {
				GameObject obj = ScenarioPlayer.GetObjVar(cam_name, null, true) as GameObject;
				obj = GetObjVar(cam_name, obj, true) as GameObject;
				if (obj != null) {
					Camera o_cam = obj.GetComponent<Camera>();
					if (o_cam != null) {
						cam = o_cam;
					}
				}
			}

			Ray ray = cam.ScreenPointToRay(Input.mousePosition);
			float distance = cam.farClipPlane - cam.nearClipPlane;

			HashSet<string> declared_target_vars = new HashSet<string>();

			string target_var = FindArg(args, "var", "touch");
			bool c_bubbling = ArgsContain(args, "all");
			float alpha = FindFloatArg(args, "alpha", -1);

			// initialize the base variable if not done so
			ScenarioPlayer.SetBoolVar(target_var, false, true);
			declared_target_vars.Add(target_var);

			// first detect touch interactions for this Stage_Touch entry
			DetectTouch_Entry(source, alpha, ray, distance, target_var, c_bubbling);

			// then subentries
			for (int i = 0; i < source.subentries.Count; i++) {
				ScenarioEntry subentry = source.subentries[i];

				string subdata = subentry.val_data;
				// Each subentry's text is parsed as if it were this command's own arguments.
				args = subdata.Split(Stage_Nested.delimiters, StringSplitOptions.RemoveEmptyEntries);

				string sub_var = FindArg(args, "var", target_var);
				bool sub_bubbling = ArgsContain(args, "all");
				float sub_alpha = FindFloatArg(args, "alpha", -1);

				// Each distinct variable is reset once per run, so hits from earlier subentries
				// are not cleared by later ones.
				if (!declared_target_vars.Contains(sub_var)) {
					ScenarioPlayer.SetBoolVar(sub_var, false, true);
					declared_target_vars.Add(sub_var);
				}

				DetectTouch_Entry(subentry, sub_alpha, ray, distance, sub_var, sub_bubbling);
			}

			is_finished = true;
		}

		/// <summary>
		/// Acts only in the frame mouse button 0 went down. An entry with no GameObject counts as a
		/// hit anywhere. Otherwise each group member is tested, and "all" also searches its
		/// children.
		/// </summary>
		private void DetectTouch_Entry(ScenarioEntry entry, float alpha, Ray ray, float distance, string var_name, bool recursive)
		{
			if (!Input.GetMouseButtonDown(0)) {
				return;
			}

			GameObject gameobj = SubstituteObj(entry) as GameObject;
			if (gameobj == null) {
				ScenarioPlayer.SetBoolVar(var_name, true, true);
				return;
			}

			foreach (GameObject go in IterateGroup<GameObject>(gameobj)) {
				DetectTouch(go, alpha, ray, distance, var_name, recursive);
			}
		}

		/// <summary>
		/// Sets the variable true when the sprite test passes on obj or, if recursive, on any
		/// descendant.
		/// </summary>
		public static void DetectTouch(GameObject obj, float alpha, string var_name, bool recursive)
		{
			if (obj == null) {
				return;
			}

			if (DetectTouch(obj.transform, alpha, recursive)) {
				ScenarioPlayer.SetBoolVar(var_name, true, true);
			}
		}

		/// <summary>
		/// Depth-first, stopping at the first child that reports a hit.
		/// </summary>
		public static bool DetectTouch(Transform tfm, float alpha, bool recursive)
		{
			if (ObjectUtils.DetectSpriteCollision(tfm, alpha, null)) {
				return true;
			}

			if (recursive) {
				for (int i = 0; i < tfm.childCount; i++) {
					if (DetectTouch(tfm.GetChild(i), alpha, recursive)) {
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Ray-based form used by DetectTouch_Entry; it sets the bracketed variable true on a hit.
		/// </summary>
		public static void DetectTouch(GameObject obj, float alpha, Ray ray, float distance, string var_name, bool recursive)
		{
			if (obj == null) {
				return;
			}

			if (DetectTouch(obj.transform, alpha, ray, distance, recursive)) {
				ScenarioPlayer.SetBoolVar(var_name, true, true);
			}
		}

		private static Bounds dummy_bounds = new Bounds();
		/// <summary>
		/// Same depth-first search as above, testing the pick ray up to the given distance.
		/// </summary>
		public static bool DetectTouch(Transform tfm, float alpha, Ray ray, float distance, bool recursive)
		{
			if (ObjectUtils.DetectSpriteCollision(tfm, alpha, ray, distance, dummy_bounds, true)) {
				return true;
			}

			if (recursive) {
				for (int i = 0; i < tfm.childCount; i++) {
					if (DetectTouch(tfm.GetChild(i), alpha, ray, distance, recursive)) {
						return true;
					}
				}
			}

			return false;
		}
	}
}
