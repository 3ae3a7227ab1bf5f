/*
 * Picks child transforms by layer, tag and name, with options to invert the result, match a regex
 * or hierarchy path, and descend into grandchildren.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Beldero.Utils;

public class GameObjectGroup : MonoBehaviour {
	public string FilterName = String.Empty;
	public string FilterTag = String.Empty;
	public LayerMask FilterLayers = -1;

	/// <summary>
	/// Any failing filter returns FilterInverse and passing all of them returns its negation; the
	/// default mask of -1 admits every layer.
	/// </summary>
	public bool CanPass(GameObject gObj) {
		if ((FilterLayers.value & (1 << gObj.layer)) == 0) {
			return FilterInverse;
		}
		if (!String.IsNullOrEmpty(FilterTag) && gObj.tag != FilterTag) {
			return FilterInverse;
		}
		if (!String.IsNullOrEmpty(FilterName)) {
			// The name is matched by regex if set, by substring of the HierarchyPath() string with
			// FilterPath, and otherwise exactly.
			var name = FilterPath ? gObj.transform.HierarchyPath() : gObj.name;
			if (FilterRegex) {
				bool match = Regex.IsMatch(name, FilterName);
				if (!match) {
					return FilterInverse;
				}
			}
			else if (FilterPath) {
				if (!name.Contains(FilterName)) {
					return FilterInverse;
				}
			}
			else if (name != FilterName) {
				return FilterInverse;
			}
		}
		return !FilterInverse;
	}

	public bool FilterChildren;
	public bool FilterInverse;
	public bool FilterRegex;
	public bool FilterPath;

	public void WalkFiltered(
			Action<Transform> action, Transform tfm = null)
	{
		if (tfm == null) { tfm = transform; }
		var count = tfm.childCount;
		for (var i = 0; i < count; ++i) {
			var child = tfm.GetChild(i);
			if (CanPass(child.gameObject)) {
				action(child);
			}
			// Recursion happens whether or not the child passed, so descendants of a rejected
			// child are still visited.
			if (FilterChildren) {
				WalkFiltered(action, child);
			}
		}
	}

	public IEnumerable<Transform> FilteredChildren(Transform tfm = null) {
		if (tfm == null) { tfm = transform; }
		var count = tfm.childCount;
		for (var i = 0; i < count; ++i) {
			var child = tfm.GetChild(i);
			if (CanPass(child.gameObject)) {
				yield return child;
			}
			if (FilterChildren) {
				foreach (var subchild in FilteredChildren(child)) {
					yield return subchild;
				}
			}
		}
	}

}
