/*
 * A singleton behaviour that owns the loaded app-list data, refreshes it from a remote source in
 * the background, and opens and closes its UI view. Data comes from the bundled resource folder
 * when ActiveUpdate is 0, or from persistent-data slot 1 or 2. A download goes into the other slot
 * (NewUpdate) through a staging holder and replaces the live holder once the images loader also
 * reports done. Loaders report back through the cpRemoteUpdateData message, routed by loader name
 * to DoRemoteUpdateConfig and then DoRemoteUpdateImages. ActiveUpdate and UpdateState persist in
 * PlayerPrefs. DoAwake sets settings and URIs before Start launches the worker.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using MageAppUI;
using Mage.Effects;

public class CPStateController : GlobalSingletonBehaviourStd<CPStateController> {
	/// <summary>
	/// Checked once per worker cycle; DoAwake clears it when no configuration can be parsed, so the
	/// worker exits at once.
	/// </summary>
	public bool isBackgroundWorker = true;
	public bool isAccessToRunUpdate = true;

	public enum RemoteTypeConfig
	{
		App, Cat, Com
	}

	const string cpConfigName = "cp31";
	const string cpConfigFile = "/" + cpConfigName + ".json";
	const string cpSubFolder = "/UI/CP";
	const string cpResFolder = "UI/CP";
	const string cpSubFolderWithSlash = cpSubFolder + "/";
	const string cpResFolderWithSlash = cpResFolder + "/";

	CP31AppDataHolder _appDataHolder;
	CP31AppDataHolder _appDataHolderNew;
	
	/// <summary>
	/// Lazily builds a holder from the current local URI; DoAwake normally assigns it first.
	/// </summary>
	public CP31AppDataHolder appDataHolder {
		get {
			if (_appDataHolder == null) {
				_appDataHolder = new CP31AppDataHolder(localCPConfigUri, ActiveUpdate == 0);
			}
			return _appDataHolder;
		}
		
		private set {
			_appDataHolder = value;
		}
	}
	
	/// <summary>
	/// Staging holder for a download in progress; it is set to null after the swap, so the next
	/// access creates a fresh one.
	/// </summary>
	public CP31AppDataHolder appDataHolderNew {
		get {
			if (_appDataHolderNew == null) {
				_appDataHolderNew = new CP31AppDataHolder();
			}
			return _appDataHolderNew;
		}
		
		private set {
			_appDataHolderNew = value;
		}
	}

	public bool IsEmptyAppListForCurrentLang
	{
		get {
			// Zero or one app in the current language's sequence counts as empty.
			if (appDataHolder.GetSequenceApp(AppState.Instance.CurrentLang).Count < 2) {
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// -1 means not yet read from PlayerPrefs. Valid values are 0 (bundled resources), 1 and 2
	/// (downloaded slots).
	/// </summary>
	int _activeUpdate = -1;
	public int ActiveUpdate {
		get {
			if (_activeUpdate < 0) {
				_activeUpdate = PlayerPrefs.GetInt("mg_CP31_ActiveUpdate", 0);
			}
			return _activeUpdate;
		}
		
		set {
			// Values outside 0..2 are not stored; valid values are saved to PlayerPrefs only when
			// they change.
			if (value >= 0 && value <= 2) {
				if (_activeUpdate != value) {
					_activeUpdate = value;
					PlayerPrefs.SetInt("mg_CP31_ActiveUpdate", _activeUpdate);
					PlayerPrefs.Save();
				}
			}
			else {
				Debug.LogError("cpActiveUpdate is bad " + _activeUpdate);
			}
		}
	}
	
	public int NewUpdate {
		get {
			// Alternates slots: active 0 gives 1, 1 gives 2, and 2 gives 1, so a download never
			// targets the active slot.
			return ActiveUpdate % 2 + 1;
		}
	}
	
	DateTime _lastTimeUpdated = DateTime.Now;
	public DLCLoader.LoadingState UpdateState {
		get {
			// The stored value is read only while the cache is Ready, so a non-Ready state saved
			// by an earlier session is picked up.
			if (_updateState == DLCLoader.LoadingState.Ready) { 
				_updateState = (DLCLoader.LoadingState)Enum.Parse(_updateState.GetType(), PlayerPrefs.GetString(AppState.EventTypes.cpRemoteUpdateData, Enum.GetName(_updateState.GetType(), DLCLoader.LoadingState.Ready)));
			}
			return _updateState;
		}
		
		set {
			var oldState = UpdateState;
			_updateState = value;
			if (_updateState != oldState) {
				PlayerPrefs.SetString(AppState.EventTypes.cpRemoteUpdateData, Enum.GetName(value.GetType(), value));
				PlayerPrefs.Save();
			}
		}
	}
	
	string _remoteCPUri = string.Empty; public string remoteCPUri { get { return _remoteCPUri; } }
	string _remoteCPAppConfigUri = string.Empty;
	string _remoteCPCatConfigUri = string.Empty;
	string _remoteCPConfigUri = string.Empty;
	public string GetRemoteCPConfigUri(RemoteTypeConfig typeConfig = RemoteTypeConfig.Com) {
		switch (typeConfig) {
			case RemoteTypeConfig.App: return _remoteCPAppConfigUri;
			case RemoteTypeConfig.Cat: return _remoteCPCatConfigUri;
		}
		
		// default
		return _remoteCPConfigUri;
	}
	
	/// <summary>
	/// For example, active 1 gives prefix + "1/cp31.json", and active 0 gives "UI/CP/cp31", a
	/// resource path with no extension.
	/// </summary>
	string _localCPUriPrefix; public string localCPConfigUri { get { int activeUpdate = ActiveUpdate; return activeUpdate > 0 ? _localCPUriPrefix + activeUpdate + cpConfigFile : _localCPResConfigUri; }}
	public string localNewCPUri { get { return _localCPUriPrefix + NewUpdate; } }
	public string localNewCPConfigUri { get { return localNewCPUri + cpConfigFile; } }
	string _localCPResConfigUri;
	public string GetLocalCPUri(string imageName) {
		int activeUpdate = ActiveUpdate;
		// For example, active 2 with "abc" gives prefix + "2/abc" plus the image extension, and
		// active 0 gives "UI/CP/abc".
		return activeUpdate > 0 ? _localCPUriPrefix + activeUpdate + "/" + imageName + AppConfig.imageFileExt : cpResFolderWithSlash + imageName;
	}
	
	AppSettings.CPSettings _settings;
	DLCLoader.LoadingState _updateState = DLCLoader.LoadingState.Ready;
	/// <summary>
	/// Both intervals are in seconds; test mode shortens them to 150 and 60.
	/// </summary>
	int _updateTimeInterval = 10800;// = 3 hours
	int _checkInterval = 900;// = 15 min
	
	
	public Texture2D SmartLoadImage(string imageName) {
		var uri = GetLocalCPUri(imageName);
		// Reads the backing field; GetLocalCPUri has just loaded it through ActiveUpdate, so both
		// agree.
		if (_activeUpdate == 0) {
			return Resources.Load<Texture2D>(uri);
		}
		return DLCUtils.LocalLoadPNGTexture(uri, true);
	}
	
	/// <summary>
	/// Each cycle waits for network (polling every 120 s), then for UpdateState Ready (every 15 s),
	/// and starts the config loader if allowed. It then sleeps in _checkInterval steps until
	/// _updateTimeInterval seconds pass since _lastTimeUpdated, which the callbacks also refresh.
	/// </summary>
	IEnumerator BackgroundWorker() {
		yield return new WaitForEndOfFrame();
		
		while (isBackgroundWorker) {
			
			while (Application.internetReachability == NetworkReachability.NotReachable) {
				yield return new WaitForSeconds(120f);
			}
			
			while (UpdateState != DLCLoader.LoadingState.Ready) {
				// we can try again after 15 seconds
				yield return new WaitForSeconds(15f);
			}
			
			_lastTimeUpdated = DateTime.Now;
			if (isAccessToRunUpdate) {
				// A value of -1 or lower means no limit; otherwise, for example, 3 allows update
				// only in scenes 0 to 2.
				if (_settings.denyRunUpdateFromLevel <= -1 || Application.loadedLevel < _settings.denyRunUpdateFromLevel){
					_lastTimeUpdated = DateTime.Now;
					// Set before the loader starts, so the next cycle waits until a callback
					// returns the state to Ready.
					UpdateState = DLCLoader.LoadingState.Run;
					CPAppInfoLoader.Run(GetRemoteCPConfigUri(RemoteTypeConfig.App), GetRemoteCPConfigUri(RemoteTypeConfig.Cat), GetRemoteCPConfigUri(RemoteTypeConfig.Com));
				}
			}
			
			// enough if last time updated > 3 hours
			while ((DateTime.Now - _lastTimeUpdated).TotalSeconds <= _updateTimeInterval) {
				// sleep for 15 minutes
				yield return new WaitForSeconds(_checkInterval);
			}
		}
	}

	void DoRemoteUpdateConfig(DLCLoader.ActionState actionState) {
		_lastTimeUpdated = DateTime.Now;
		switch (actionState) {
			case DLCLoader.ActionState.AfterBreak:
				UpdateState = DLCLoader.LoadingState.Ready;
				break;
			case DLCLoader.ActionState.AfterDone:
				// Parses the downloaded config into the staging holder. A failure makes it Ready
				// again for a later retry, while success chains the images loader and keeps state
				// Run.
				if (appDataHolderNew.ParseJSON(localNewCPConfigUri, false) == false) {
					// bad config, ignore and re-try later
					UpdateState = DLCLoader.LoadingState.Ready;
					return;
				}
				CPAppImagesLoader.Run();
				break;
			default:
				Debug.LogError(MgUnityExtension.AddTime("DoRemoteUpdateConfig: do not support state ") + actionState);
				break;
		}
	}

	void DoRemoteUpdateImages(DLCLoader.ActionState actionState) {
		_lastTimeUpdated = DateTime.Now;
		switch (actionState) {
			case DLCLoader.ActionState.AfterBreak:
				UpdateState = DLCLoader.LoadingState.Ready;
				break;
			case DLCLoader.ActionState.AfterDone:
				// On success the old holder's data is cleared and the staging holder becomes the
				// live one. The broadcast reaches OnStampAction, which sends cpStampUpdate. On
				// failure, Stop keeps the worker waiting for the rest of this run, and
				// ActiveUpdate returns to the bundled data.
				if (appDataHolderNew.SafeParseNewJSON()) {
					// collect old cp data and deffer
					if (_appDataHolder != null) {
						_appDataHolder.ClearAppData();
					}
					_appDataHolder = null;
					// sleep data from new to th main store
					_appDataHolder = _appDataHolderNew;
					_appDataHolderNew = null;
					
					UpdateState = DLCLoader.LoadingState.Ready;
					if (Messenger.eventTable.ContainsKey(AppState.EventTypes.cpStampAction)) {
						Messenger.Broadcast(AppState.EventTypes.cpStampAction, CPStampAction.RemoteUpdateData, true);
					}
				}
				else {
					// reset update to local update
					UpdateState = DLCLoader.LoadingState.Stop;
					ActiveUpdate = 0;
				}
				break;
			default:
				Debug.LogError(MgUnityExtension.AddTime("DoRemoteUpdateImages: do not support state ") + actionState);
				break;
		}
	}

	void OnRemoteUpdateData(DLCLoader.ActionState actionState, string actionName) {
		// Routes by loader name; unknown names are only logged.
		switch (actionName) {
		case "CPAppInfoLoader":
			DoRemoteUpdateConfig(actionState);
			return;

		case "CPAppImagesLoader":
			DoRemoteUpdateImages(actionState);
			return;
		}

		Debug.LogError(MgUnityExtension.AddTime("OnRemoteUpdateData: do not support action: ") + actionName);
	}
	
	void OnSwitchLangUI(MageAppUILang lang) {
		if (Messenger.eventTable.ContainsKey(AppState.EventTypes.cpStampUpdate)) {
			Messenger.Broadcast(AppState.EventTypes.cpStampUpdate);
		}
	}
	
	// Unity MB Behaviour methods
	protected override void DoAwake() {
		// Both stamp flags start true and are cleared only if no configuration loads below.
		base.DoAwake();
		
		stampState.enabled = true;
		stampState.show = true;
		
		_settings = AppSettings.Instance.CP;
		if (_settings.testMode) {
			_updateTimeInterval = 150;
			_checkInterval = 60;
			if (_settings.resetActiveUpdate) {
				ActiveUpdate = 0;
			}
		}
		
		var dlcSettings = AppSettings.Instance.DLC;
		//dlc settings
		_remoteCPUri = dlcSettings.SuffixContentUri + cpSubFolder;
		// All three remote config kinds currently resolve to the same URI.
		_remoteCPAppConfigUri = _remoteCPUri + cpConfigFile;
		_remoteCPCatConfigUri = _remoteCPUri + cpConfigFile;
		_remoteCPConfigUri = _remoteCPUri + cpConfigFile;
		_localCPUriPrefix = Application.persistentDataPath + "/" + AppSettings.Instance.appInfo.ActiveAppTypeStr + cpSubFolderWithSlash;
		_localCPResConfigUri = cpResFolder + "/" + cpConfigName;
		
		// The setter first loads the stored state, so a Run or Stop left by an earlier session is
		// overwritten with Ready and cannot block the worker.
		UpdateState = DLCLoader.LoadingState.Ready;
		// loading local cp info
		_appDataHolder = new CP31AppDataHolder();
		// Tries the active slot first, then falls back to the bundled data with ActiveUpdate 0; if
		// both fail, the stamp is disabled and the worker is stopped.
		if (_appDataHolder.ParseJSON(localCPConfigUri, ActiveUpdate == 0) == false) {
			ActiveUpdate = 0;
			if (_appDataHolder.ParseJSON(localCPConfigUri, true) == false) {
				stampState.enabled = false;
				isBackgroundWorker = false;
			}
		}

		// Events, Listeners, Receivers, Subscribers
		Messenger.AddListener<DLCLoader.ActionState, string>(AppState.EventTypes.cpRemoteUpdateData, OnRemoteUpdateData);
		
		Messenger.AddListener<CPStampAction, bool>(AppState.EventTypes.cpStampAction, OnStampAction);
		
		Messenger.AddListener<GameObject>(AppState.EventTypes.cpCreateUIView, OnCreateUIView);
		Messenger.AddListener(AppState.EventTypes.cpCloseUIView, OnCloseUIView);
		
		if (AppSettings.Instance.UI.IsMultiLang) {
			Messenger.AddListener<MageAppUILang>(AppState.EventTypes.langUI, OnSwitchLangUI);
		}
	}

	void Start() {
		StartCoroutine(BackgroundWorker());
	}
	
	/// <summary>
	/// Each listener is removed only when its event is still present in the table.
	/// </summary>
	protected override void DoDestroy() {
		if (AppSettings.Instance.UI.IsMultiLang && Messenger.eventTable.ContainsKey(AppState.EventTypes.langUI)) {
			Messenger.RemoveListener<MageAppUILang>(AppState.EventTypes.langUI, OnSwitchLangUI);
		}
		
		if (Messenger.eventTable.ContainsKey(AppState.EventTypes.cpStampAction)) {
			Messenger.RemoveListener<CPStampAction, bool>(AppState.EventTypes.cpStampAction, OnStampAction);
		}
		
		if (Messenger.eventTable.ContainsKey(AppState.EventTypes.cpRemoteUpdateData)) {
			Messenger.RemoveListener<DLCLoader.ActionState, string>(AppState.EventTypes.cpRemoteUpdateData, OnRemoteUpdateData);
		}
		
		if (Messenger.eventTable.ContainsKey(AppState.EventTypes.cpCreateUIView)) {
			Messenger.RemoveListener<GameObject>(AppState.EventTypes.cpCreateUIView, OnCreateUIView);
		}
		
		if (Messenger.eventTable.ContainsKey(AppState.EventTypes.cpCloseUIView)) {
			Messenger.RemoveListener(AppState.EventTypes.cpCloseUIView, OnCloseUIView);
		}
		
		base.DoDestroy();
	}

	/// <summary>
	/// Returns to the bundled data, reusing the existing holder, and reports whether that parse
	/// succeeded.
	/// </summary>
	internal bool ResetUpdates() {
		ActiveUpdate = 0;
		if (_appDataHolder == null) {
			_appDataHolder = new CP31AppDataHolder();
		}
		return _appDataHolder.ParseJSON(localCPConfigUri, true);
	}
	
	
	public CPStampState stampState;
	
	public MageAppUIViewMode cpUIViewMode {
		get {
			return _cpUIViewMode;
		}
	}
	
	/// <summary>
	/// Set while the fade-out runs, so repeated close requests are ignored until the callback
	/// finishes.
	/// </summary>
	private bool __isclosing = false;
	
	private void OnCreateUIView(GameObject parentUIView) {
		bool isCreated = CreateUIView(parentUIView);
		if (Messenger.eventTable.ContainsKey(AppState.EventTypes.cpShowUIView)) {
			Messenger.Broadcast(AppState.EventTypes.cpShowUIView, isCreated);
		}
		
		// inactivate MS objects when the view was created
		if (isCreated && Messenger.eventTable.ContainsKey(AppState.EventTypes.uiActiveMainSceneObjects)) {
			Messenger.Broadcast(AppState.EventTypes.uiActiveMainSceneObjects, false);
		}
	}
	
	private MageAppUIViewMode _cpUIViewMode;
	private GameObject _cpUIViewInstance;
	
	bool CreateUIView(GameObject parentUIView) {
		// Only one view at a time: refuses while an instance exists, or while the mode bits are
		// not yet cleared by a pending close.
		if (_cpUIViewInstance != null || _cpUIViewMode != MageAppUIViewMode.None) {
			return false;
		}
		
		var prefabs = AppSettings.Instance.CP.UriPrefabs;
		// The prefab path is chosen by the current language, falling back to the default one; the
		// portrait suffix is added when the screen is taller than wide, unless landscape is
		// forced.
		string uriName = prefabs.SafeGetByDefKey(AppState.Instance.CurrentLang, AppSettings.Instance.UI.DefaultLang);
		if (AppSettings.Instance.CP.alwaysLandscape == false && Screen.width < Screen.height) {
			uriName += AppConfig.sufixToPortrait;
		}
		
		GameObject prefabCP = Resources.Load(uriName) as GameObject;
		if (prefabCP == null) {
			return false;
		}
		
		_cpUIViewInstance = Instantiate(prefabCP);
		_cpUIViewMode = AppSettings.Instance.CP.UIViewMode;
		// Adds this view's bits to the app-wide mode; closing and ResetUIViewState remove exactly
		// these bits with &= ~.
		AppState.Instance.UIViewMode |= _cpUIViewMode;
		_cpUIViewInstance.name = prefabCP.name;
		// Reparenting keeps world position, so the prefab's local position and scale are copied
		// back afterwards.
		if (parentUIView) {
			_cpUIViewInstance.transform.parent = parentUIView.transform;
			_cpUIViewInstance.transform.localPosition = prefabCP.transform.localPosition;
			_cpUIViewInstance.transform.localScale = prefabCP.transform.localScale;
		}
		
		return true;
	}
	
	public bool IsClosingUIView {
		get {
			return __isclosing;
		}
	}
	
	private void OnCloseUIView() {
		if (__isclosing || _cpUIViewInstance == null) {
			return;
		}
		
		__isclosing = true;
		
		AppState appState = AppState.Instance;
		// The widget lock is held during the fade and restored to its earlier value in the
		// callback.
		bool lockState = appState.lockWidgets;
		appState.lockWidgets = true;
		float fadingOutTime = 0.25f;
		float fadingInTime = 0.5f;
		MgScreenFaderController.Run(MageAppFadingMode.OutContinued, fadingOutTime);
		
		// Runs 0.1 s after the fade-out time. It clears the mode bits, destroys the view, fades
		// back in, reactivates main-scene objects and sends the after-close notifications.
		StartCoroutine(MgCoroutineHelper.WaitThenCallback(fadingOutTime + 0.1f, delegate {
			appState.UIViewMode &= ~_cpUIViewMode;
			_cpUIViewMode = MageAppUIViewMode.None;
			if (_cpUIViewInstance != null) {
				Destroy(_cpUIViewInstance);
				_cpUIViewInstance = null;
			}
			MgScreenFaderController.Run(MageAppFadingMode.In, fadingInTime);
			__isclosing = false;
			appState.lockWidgets = lockState;
			if (Messenger.eventTable.ContainsKey(AppState.EventTypes.uiActiveMainSceneObjects)) {
				Messenger.Broadcast(AppState.EventTypes.uiActiveMainSceneObjects, true);
			}
			if (Messenger.eventTable.ContainsKey(AppState.EventTypes.cpAfterCloseUIView)) {
				Messenger.Broadcast(AppState.EventTypes.cpAfterCloseUIView);
			}
			
			PlayMakerFSM.BroadcastEvent(AppState.PMEvents.cpCloseUIView);
		}));
	}
	
	void OnStampAction(CPStampAction action, bool activeState) {
		switch (action) {
		case CPStampAction.Enabled:
			stampState.enabled = activeState;
			break;
		case CPStampAction.Show:
			stampState.show = activeState;
			break;
		case CPStampAction.RemoteUpdateData:
			if (activeState) {
				if (Messenger.eventTable.ContainsKey(AppState.EventTypes.cpStampUpdate)) {
					Messenger.Broadcast(AppState.EventTypes.cpStampUpdate);
				}
			}
			break;
		}
	}
	
	/// <summary>
	/// Immediate teardown with no fade, no closing flag and no broadcasts.
	/// </summary>
	public void ResetUIViewState() {
		var appState = AppState.Instance;
		appState.UIViewMode &= ~_cpUIViewMode;
		_cpUIViewMode = MageAppUIViewMode.None;
		if (_cpUIViewInstance != null) {
			Destroy(_cpUIViewInstance);
			_cpUIViewInstance = null;
		}
	}
}
