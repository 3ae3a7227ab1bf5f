/*
 * Loads the cross-promotion JSON from Resources or from a file path, keeps the parsed config and
 * the raw JSON only when parsing succeeds, and builds ordered per-language app lists from them.
 * SafeParseNewJSON parses the downloaded config, requires an icon file for every app, and then
 * makes the controller's new update the active one. GetSequenceApp reads the language block and
 * falls back to the default language's block for missing blocks or texts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// Cross-promotion data: the common config (seq, apps) and a block per language
// (its own defLang/defSeq/seq and the texts of the apps by short bundle id).
public class CP31AppDataHolder {
	CP31CfgInfo _cfg = new CP31CfgInfo();
	JSONObject _json;
	
	public CP31AppDataHolder() {}
	
	public CP31AppDataHolder(string uri, bool fromResources) {
		ParseJSON(uri, fromResources);
	}
	
	// apps of the current language, in its sequence
	public List<CP31AppInfo> Apps {
		get { return GetSequenceApp(GlobalSingletonBehaviourStd<AppState>.Instance.CurrentLang); }
	}
	
	internal List<CP31AppInfo> AllApps {
		get { return _cfg.apps ?? new List<CP31AppInfo>(); }
	}
	
	public bool ParseJSON(string uri, bool fromResources) {
		string text = null;
		if (fromResources) {
			var asset = Resources.Load<TextAsset>(uri);
			if (asset != null) {
				text = asset.text;
			}
		}
		else if (File.Exists(uri)) {
			text = File.ReadAllText(uri);
		}
		
		var json = new JSONObject(text);
		if (json.IsObject == false) {
			return false;
		}
		var cfg = CP31CfgInfo.FromJSON(json);
		// A config must report parsedCode 1 and list at least one app; on any failure the earlier
		// _cfg and _json stay as they were.
		if (cfg.parsedCode != 1 || cfg.apps.Count == 0) {
			return false;
		}
		// Both fields are replaced together, so LangJSON always reads the language blocks of the
		// config held in _cfg.
		_cfg = cfg;
		_json = json;
		return true;
	}
	
	// checks the new update (config and icons) and makes it the active one
	public bool SafeParseNewJSON() {
		var cp = GlobalSingletonBehaviourStd<CPStateController>.Instance;
		if (ParseJSON(cp.localNewCPConfigUri, false) == false) {
			return false;
		}
		// The icon of each app is expected at localNewCPUri/shortBundleId plus the image
		// extension, the same path CPAppImagesLoader saves to.
		foreach (var app in _cfg.apps) {
			if (File.Exists(cp.localNewCPUri + "/" + app.shortBundleId + AppConfig.imageFileExt) == false) {
				return false;
			}
		}
		cp.ActiveUpdate = cp.NewUpdate;
		return true;
	}
	
	public void ClearAppData() {
		_cfg.Clear();
		_json = null;
	}
	
	JSONObject LangJSON(MageAppUILang lang) {
		if (_json == null) {
			return null;
		}
		// Language blocks are keyed by the enum member's name.
		var json = _json.GetField(Enum.GetName(typeof(MageAppUILang), lang));
		return json != null && json.IsObject ? json : null;
	}
	
	public List<CP31AppInfo> GetSequenceApp(MageAppUILang lang) {
		var result = new List<CP31AppInfo>();
		var defJson = LangJSON(AppSettings.Instance.UI.DefaultLang);
		// A language without its own block uses the default language's block in full.
		var langJson = LangJSON(lang) ?? defJson;
		if (langJson == null) {
			return result;
		}
		
		var langCfg = CP31LangCfgInfo.FromJSON(langJson);
		var sequence = langCfg.useDefaultSeq ? _cfg.sequence : langCfg.sequence;
		foreach (string shortBundleId in sequence) {
			// Ids in the sequence that match no app in the common config are skipped.
			var app = _cfg.apps.Find(a => a.shortBundleId == shortBundleId);
			if (app == null) {
				continue;
			}
			var langInfo = CP31LangAppInfo.FromJSON(shortBundleId, langJson);
			// When the language block has no text for this app and useDefaultLang is set, the
			// default block's text is used.
			if (langInfo.parsedCode == 0 && langCfg.useDefaultLang && defJson != null) {
				langInfo = CP31LangAppInfo.FromJSON(shortBundleId, defJson);
			}
			// This updates the shared instance from _cfg.apps, so the same objects carry the texts
			// of whichever language was last requested.
			app.UpdateLangInfo(langInfo);
			result.Add(app);
		}
		return result;
	}
}
