/*
 * Holds the app-list configuration as plain objects and converts it to and from JSONObject trees.
 * CP31CfgInfo is the top level: it holds a string sequence and a list of CP31AppInfo entries, each
 * keyed by its short bundle id. Per-language texts (CP31LangAppInfo with two CP31TextInfo blocks)
 * and per-language sequence settings (CP31LangCfgInfo) are parsed from separate JSON. They are
 * attached to an app through the three-argument CP31AppInfo.FromJSON or UpdateLangInfo. Every
 * FromJSON accepts a null object and tolerates missing keys by keeping defaults. The parsedCode
 * fields record which fallback was taken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Mage.Effects;

[Serializable]
public class CP31TextInfo {
	public string h1 = string.Empty;
	public Vector3 h1Position = Vector3.zero;
	public string h2 = string.Empty;
	public Vector3 h2Position = Vector3.zero;
	
	public CP31TextInfo() {}
	
	/// <summary>
	/// Texts are written under "h1"/"h2" and positions under "h1Pos"/"h2Pos"; FromJSON reads
	/// exactly these four keys, so renaming one side breaks round trips.
	/// </summary>
	public JSONObject ToJSON() {
		JSONObject json = JSONObject.obj;
		
		json.AddField("h1", h1);
		json.AddField("h1Pos", JSONTemplates.FromVector3(h1Position));
		
		json.AddField("h2", h2);
		json.AddField("h2Pos", JSONTemplates.FromVector3(h2Position));
		
		return json;
	}
	
	/// <summary>
	/// A null object or any missing key leaves that field at its default (empty string or
	/// Vector3.zero), so a partial object still gives a usable instance.
	/// </summary>
	public static CP31TextInfo FromJSON(JSONObject json) {
		CP31TextInfo textInfo = new CP31TextInfo();
		
		if (json != null) {
			
			if (json.keys.Contains("h1")) {
				textInfo.h1 = json["h1"].str;
			}
			
			if (json.keys.Contains("h1Pos")) {
				textInfo.h1Position = JSONTemplates.ToVector3(json.GetField("h1Pos"));
			}
			
			if (json.keys.Contains("h2")) {
				textInfo.h2 = json["h2"].str;
			}
			
			if (json.keys.Contains("h2Pos")) {
				textInfo.h2Position = JSONTemplates.ToVector3(json.GetField("h2Pos"));
			}
		}
		
		return textInfo;
	}
}

[Serializable]
public class CP31LangAppInfo { // each of lang can has own store uri
	/// <summary>
	/// Set only by FromJSON: 0 for null input, 1 for a full parse, 2 when "hot" is missing, 3 when
	/// "app" is missing.
	/// </summary>
	public int parsedCode = 0;
	public CP31TextInfo bannerText; // hot banner
	public CP31TextInfo appText; // app text under banner
	public string iconLabel = string.Empty;
	
	public CP31LangAppInfo() {}
	
	/// <summary>
	/// parsedCode is not written, and null text blocks are skipped; reading back then substitutes
	/// empty CP31TextInfo objects for them.
	/// </summary>
	public JSONObject ToJSON() {
		JSONObject json = JSONObject.obj;
		// @internal: don't include app.uriInStore because once in loading time switched to appDataHolder.currentStoreIndex in _LoadConfigInfo
		
		
		json.AddField("iLabel", iconLabel);
		
		if (bannerText != null) {
			json.AddField("hot", bannerText.ToJSON());
		}
		if (appText != null) {
			json.AddField("app", appText.ToJSON());
		}
		
		return json;
	}
	
	public static CP31LangAppInfo FromJSON(JSONObject json) {
		CP31LangAppInfo langInfo = new CP31LangAppInfo();

		langInfo.parsedCode = 0;
		if (json != null) {
		
			langInfo.parsedCode = 1;
			if (json.keys.Contains("iLabel")){
				langInfo.iconLabel = json["iLabel"].str;
			}
			else {
				langInfo.iconLabel = string.Empty;
			}
			if (json.keys.Contains("hot")){
				langInfo.bannerText = CP31TextInfo.FromJSON(json.GetField("hot"));
			}
			else {
				langInfo.bannerText = new CP31TextInfo();
				langInfo.parsedCode = 2;
			}
			
			if (json.keys.Contains("app")){
				langInfo.appText = CP31TextInfo.FromJSON(json.GetField("app"));
			}
			else {
				langInfo.appText = new CP31TextInfo();
				// When both "hot" and "app" are missing, this later assignment wins, so parsedCode
				// ends as 3 rather than 2.
				langInfo.parsedCode = 3;
			}
		}

		return langInfo;
	}
	
	/// <summary>
	/// Picks the child stored under shortBundleId; if the key is absent, null is passed on, giving
	/// parsedCode 0 with null banner and app text. parentJson itself must not be null.
	/// </summary>
	public static CP31LangAppInfo FromJSON(string shortBundleId, JSONObject parentJson) {
		JSONObject json = null;
		if (parentJson.keys.Contains(shortBundleId)) {
			json = parentJson.GetField(shortBundleId);
		}
		return FromJSON(json);
	}
} // Lang


[Serializable]
public class CP31AppInfo {
	// bundle, we use short bundle id that need convert to full id
	public string shortBundleId = string.Empty;
	public string appId = string.Empty; // idstring, use for info and link
	public MageAppType appType = MageAppType.Lite;
	
	public static readonly string stampName = "CPAppStamp";
	public static readonly string appItemName = "CPAppItem";
	public CP31LangAppInfo langInfo;
	public static readonly string bannerName = "AppHot";
	public static readonly string bannerSuffix = "_hot";
	/// <summary>
	/// Computed on each read from AppSettings by appId, so it is neither stored nor serialized.
	/// </summary>
	public string uriInStore { get { return AppSettings.Instance.appInfo.GetUriInStore(appId); } }
	public string bannerIcon { get { return shortBundleId; } }
	public static readonly string screenshotSuffix = "_shot";
	/// <summary>
	/// For example, shortBundleId "abc" gives "abc_shot", while bannerIcon is "abc" unchanged.
	/// </summary>
	public string screenshot { get { return shortBundleId + screenshotSuffix; } }
	
	public CP31AppInfo() {}
	/// <summary>
	/// Two output shapes. Without an object parent, the result carries appId, appTp and sbId. With
	/// one, sbId is omitted because the entry is stored in parent under its shortBundleId key,
	/// replacing any existing entry. langInfo is never written.
	/// </summary>
	public JSONObject ToJSON(JSONObject parent = null) {
		JSONObject json = JSONObject.obj;
		
		
		if (parent == null || parent.IsNull || parent.IsObject == false) {
			json.AddField("appId", appId);
			
			// Stored as the enum member name, for example "Lite", which is what Enum.Parse in
			// FromJSON expects.
			json.AddField("appTp", Enum.GetName(typeof(MageAppType), appType));
			json.AddField("sbId", shortBundleId);
		}
		else {
			json.AddField("appId", appId);
			json.AddField("appTp", Enum.GetName(typeof(MageAppType), appType));
			if (parent.keys.Contains(shortBundleId)) {
				parent.SetField(shortBundleId, json);
			}
			else {
				parent.AddField(shortBundleId, json);
			}
		}		
		return json;
	}
	
	public bool UpdateLangInfo(CP31LangAppInfo newLangInfo) {
		langInfo = newLangInfo;
		return true;
	}

	/// <summary>
	/// shortBundleId comes from the caller (the key under "apps"), not from "sbId". langInfo starts
	/// as an empty CP31LangAppInfo with parsedCode 0 and null texts.
	/// </summary>
	public static CP31AppInfo FromJSON(string shortBundleId, JSONObject json) {
		CP31AppInfo appInfo = new CP31AppInfo();
		appInfo.shortBundleId = shortBundleId;
		appInfo.langInfo = new CP31LangAppInfo();
		if (json != null) {

			if (json.keys.Contains("appId")){
				appInfo.appId = json["appId"].str;
			}
			
			// app type like lite or classic
			appInfo.appType = MageAppType.Lite;
			if (json.keys.Contains("appTp")){
				// Enum.Parse throws on a name that is not a MageAppType member, which stops the
				// whole parse.
				appInfo.appType = (MageAppType)Enum.Parse(typeof(MageAppType), json["appTp"].str);
			}
		}
		return appInfo;
	}
	
	/// <summary>
	/// Replaces the placeholder langInfo from the two-argument overload with text parsed from a
	/// separate language object.
	/// </summary>
	public static CP31AppInfo FromJSON(string shortBundleId, JSONObject json, JSONObject jsonLang) {
		var appInfo = CP31AppInfo.FromJSON(shortBundleId, json);
		appInfo.langInfo = CP31LangAppInfo.FromJSON(jsonLang);
		
		return appInfo;
	}
}

[Serializable]
public class CP31LangCfgInfo { // each of lang can has own store uri
	public List<string> sequence;
	public bool useDefaultLang = true;
	public bool useDefaultSeq = true;
	
	public CP31LangCfgInfo() {}
	/// <summary>
	/// Each flag is written only when false, so a missing key reads back as true. sequence must be
	/// non-null, and "seq" is written even when useDefaultSeq is true.
	/// </summary>
	public JSONObject ToJSON() {
		JSONObject json = JSONObject.obj;
		if (useDefaultLang == false) {
			json.AddField("defLang", useDefaultLang);
		}
		if (useDefaultSeq == false) {
			json.AddField("defSeq", useDefaultSeq);
		}
		
		JSONObject arrObj = JSONObject.arr;
		
		json.AddField("seq", arrObj);
		
		arrObj = json.GetField("seq");
		
		for (int i = 0; i < sequence.Count; ++i) {
			arrObj.list.Add(JSONObject.StringObject(sequence[i]));
		}
		
		return json;
	}
	
	public static CP31LangCfgInfo FromJSON(JSONObject json) {
		CP31LangCfgInfo langInfo = new CP31LangCfgInfo();
		langInfo.sequence = new List<string>();
		
		if (json != null) {
			if (json.keys.Contains("defLang")) {
				langInfo.useDefaultLang = json["defLang"].b;
			}
			else {
				langInfo.useDefaultLang = true;
			}
			
			if (json.keys.Contains("defSeq")) {
				langInfo.useDefaultSeq = json["defSeq"].b;
			}
			else {
				langInfo.useDefaultSeq = true;
			}
			
			// A custom sequence is read only when requested, and an empty one falls back to the
			// default. For example, defSeq false with "seq": [] ends with useDefaultSeq true and
			// an empty list.
			if (langInfo.useDefaultSeq == false) {
				if (json.keys.Contains("seq")) {
					JSONObject seqRoot =  json.GetField("seq");
					if (seqRoot != null) {
						for (int i = 0; i < seqRoot.list.Count; ++i) {
							langInfo.sequence.Add(seqRoot.list[i].str);
						}
					}
				}
				
				if (langInfo.sequence.Count < 1) {
					langInfo.useDefaultSeq = true;
				}
			}
		}
		
		return langInfo;
	}
}

[Serializable]
public class CP31CfgInfo {// each of lang can has own store uri
	/// <summary>
	/// 1 after a parse (even with neither key present), 2 for null json, -1 when "seq" cannot be
	/// fetched, and -2 when "apps" cannot be fetched.
	/// </summary>
	public int parsedCode = 0;
	public List<string> sequence;
	public List<CP31AppInfo> apps;
	
	public CP31CfgInfo() {}
	public JSONObject ToJSON() {
		JSONObject json = JSONObject.obj;
		
		JSONObject jsonPart = JSONObject.arr;
		
		if (sequence != null && sequence.Count > 0) {
			json.AddField("seq", jsonPart);
			
			jsonPart = json.GetField("seq");
			
			for (int i = 0; i < sequence.Count; ++i) {
				jsonPart.list.Add(JSONObject.StringObject(sequence[i]));
			}
		}
		
		if (apps != null && apps.Count > 0) {
			jsonPart = JSONObject.arr;
			
			json.AddField("apps", jsonPart);
			
			jsonPart = json.GetField("apps");
			
			for (int i = 0; i < apps.Count; ++i) {
				// Each app goes under its shortBundleId key, matching FromJSON, which takes the
				// key as the bundle id; ToJSON(null) also adds "sbId" inside.
				jsonPart.AddField(apps[i].shortBundleId, apps[i].ToJSON(null));
			}
			
			jsonPart = JSONObject.arr;
		}
		
		return json;
	}
	
	/// <summary>
	/// "seq" is parsed first, and a failure there returns before apps is created, leaving apps
	/// null.
	/// </summary>
	public static CP31CfgInfo FromJSON(JSONObject json) {
		CP31CfgInfo cpData = new CP31CfgInfo();
		
		cpData.sequence = new List<string>();
		
		cpData.parsedCode = 1;
		if (json != null) {
			
			JSONObject jsonPart;
			// length of array 'seq' is a lanq seq
			// just get string seq value
			if (json.keys.Contains("seq")){
				jsonPart = json.GetField("seq");
				if (jsonPart != null) {
					for (int i = 0; i < jsonPart.list.Count; ++i) {
						cpData.sequence.Add(jsonPart.list[i].str);
					}
				}
				else {
					cpData.parsedCode = -1;// badseq
					return cpData;// no next parsing
				}
			}
			
			if (cpData.apps == null) {
				cpData.apps = new List<CP31AppInfo>();
			}
			else {
				cpData.apps.Clear();
			}
			
			
			
			if (json.keys.Contains("apps")){
				jsonPart = json.GetField("apps");
				if (jsonPart != null) {
					// Walks the keys of "apps" and silently skips values that are not JSON
					// objects.
					for (int i = 0; i < jsonPart.keys.Count; ++i) {
						JSONObject jsonApp = jsonPart.GetField(jsonPart.keys[i]);
						if (jsonApp != null && jsonApp.IsObject) {
							cpData.apps.Add(CP31AppInfo.FromJSON(jsonPart.keys[i], jsonApp));
						}
					}
				}
				else {
					cpData.parsedCode = -2;// bad apps
					return cpData;// no next parsing
				}
			}
		}
		else {
			cpData.parsedCode = 2;// atention empty json 
		}
		
		return cpData;
	}
	
	/// <summary>
	/// Empties both lists in place and keeps the list objects; parsedCode is left as is.
	/// </summary>
	internal void Clear() {
		if (sequence != null) { sequence.Clear(); }
		if (apps != null) { apps.Clear(); }
	}
}
