/*
 * A tree node holding a string or a Unity object and an ordered child list, with edits by index
 * and export to tab-separated text: each line holds type, path and name, then the value indented
 * by depth.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Beldero.Utils;
using System.Linq;

public class ScenarioEntry {
	
	public bool show_subentries;

	public string val_data = String.Empty;
	public UnityEngine.Object obj_data;
	
	public List<ScenarioEntry> subentries;

	public ScenarioEntry(string val_data = "") {
		this.val_data = val_data;
	}
	
	public ScenarioEntry(UnityEngine.Object obj_data) {
		this.obj_data = obj_data;
	}
	
	/// <summary>
	/// Deep-copies the subentries; obj_data stays shared, and show_subentries is not copied.
	/// </summary>
	public ScenarioEntry(ScenarioEntry template) {
		val_data = template.val_data;
		obj_data = template.obj_data;
		if (template.subentries != null) {
			subentries = new List<ScenarioEntry>();
			for (var i = 0; i < template.subentries.Count; ++i) {
				subentries.Add(new ScenarioEntry(template.subentries[i]));
			}
		}
	}
	
	public int subentries_count {
		get {
			return (subentries == null) ? 0 : subentries.Count;
		}
	}

	public void Add(string val_data) {
		if (subentries == null) {
			subentries = new List<ScenarioEntry>();
		}
		subentries.Add(new ScenarioEntry(val_data));
	}
	
	public void Add(UnityEngine.Object obj_data) {
		if (subentries == null) {
			subentries = new List<ScenarioEntry>();
		}
		subentries.Add(new ScenarioEntry(obj_data));
	}
	
	/// <summary>
	/// Inserts a deep copy of entry i directly after it.
	/// </summary>
	public void Duplicate(int i) {
		if (subentries == null) {
			subentries = new List<ScenarioEntry>();
		}
		var e = subentries[i];
		subentries.Insert(i + 1, new ScenarioEntry(e));
	}

	public void Remove(int i) {
		if (subentries == null) { return; }
		subentries.RemoveAt(i);
	}
	
	public void MoveUp(int i) {
		if (subentries == null) { return; }
		if (i < 1) { return; }
		var t = subentries[i];
		subentries.RemoveAt(i);
		subentries.Insert(i - 1, t);
	}

	public void MoveDown(int i) {
		if (subentries == null) { return; }
		// The last entry, or an index past it, stays in place.
		if (i > subentries.Count - 2) { return; }
		var t = subentries[i];
		subentries.RemoveAt(i);
		subentries.Insert(i + 1, t);
	}

	public string ToText(bool ignore_level_0 = false) {

		var lines = new List<string>();
		ToText(lines, String.Empty, ignore_level_0);
		return String.Join(System.Environment.NewLine, lines.ToArray());

	}
	
	/// <summary>
	/// Depth is encoded as extra tab cells before the value; with ignore_level_0 the root line is
	/// skipped and its children start unindented.
	/// </summary>
	void ToText(List<string> lines, string indentation, bool ignore_level_0) {
		if (!ignore_level_0) {
			lines.Add(ObjDataToText() + "\t" + indentation + TableProcessorEscape(val_data));

			indentation += "\t";
		}
		if (subentries == null) { return; }
		for (var i = 0; i < subentries.Count; ++i) {
			subentries[i].ToText(lines, indentation, false);
		}
	}
	
	string ObjDataToText() {
		// Three empty cells keep the column count for entries without an object.
		if (obj_data == null) { return "\t\t"; }
		var tname = obj_data.GetType().Name;
		var hcode = string.Empty;
		var name = obj_data.name;
		var path = string.Empty;
		var go = obj_data as GameObject;
		if (go != null) {
			// A GameObject gets its hash code appended to the type name and uses its hierarchy
			// path; if that path is empty, the asset path is used instead.
			path = go.transform.HierarchyPath().StripFilename();
			hcode = "#" + obj_data.GetHashCode();
		}
		if (String.IsNullOrEmpty(path)) {
			path = FileUtils.GetAssetPath(obj_data);
			if (path == null) { path = String.Empty; }
		}
		return TableProcessorEscape(tname + hcode) + "\t" + TableProcessorEscape(path) + "\t" + TableProcessorEscape(name);
	}

	/// <summary>
	/// Quoted and with inner quotes doubled, e.g. a"b becomes "a""b".
	/// </summary>
	string TableProcessorEscape(string text) {
		if (text.Contains("\"") || text.Contains("\r") || text.Contains("\n") || text.Contains("\t")) {
			text = "\"" + text.Replace("\"", "\"\"") + "\"";
		}
		return text;
	}

}
