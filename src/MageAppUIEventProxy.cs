/*
 * Keeps the game menu locked while cross-promotion, IAP or GFV screens are open, and unlocks it
 * when they are cancelled, fail to load or close. Awake subscribes handlers to Messenger events,
 * adding the IAP or GFV set only for non-full apps, and OnDestroy removes the same set. Locking is
 * passed to PlayMaker state machines as broadcast global events, and the stamp can be hidden while
 * an IAP or GFV screen is up. Separately, full-version menu content is revealed from PlayerPrefs
 * unlock keys, once at start and then every frame.
 */
using UnityEngine;

using Mage.AppInfo;
using Mage.Effects;

public class MageAppUIEventProxy : MonoBehaviour 
{
  private void LockGameUI(bool isLock)
  {
    Debug.Log("Customize logic: Lock flag: ".AddTime() + isLock + " appstate:uiview: "+GlobalSingletonBehaviourStd<AppState>.Instance.UIViewMode);
    // The broadcast reaches every PlayMaker FSM, so this method itself changes no state here.
    if(isLock)    
    {
      PlayMakerFSM.BroadcastEvent ("lockUI_sample_event");      
    }
    else
    { 
      PlayMakerFSM.BroadcastEvent ("unlockUI_sample_event");      
    } 
  }

  private void EnabledStamp(bool enabled)
  {
    // Broadcasts only when the stamp event has an entry in the Messenger table.
    if(Messenger.eventTable.ContainsKey(AppState.EventTypes.cpStampAction))
    {
      Messenger.Broadcast<CPStampAction, bool>(AppState.EventTypes.cpStampAction, CPStampAction.Show, enabled);
    }
  }
  
  private void LockUIWidgets(bool isLock)
  {
    // Sets the shared flag that DoCreateCPView checks before opening the view.
    GlobalSingletonBehaviourStd<AppState>.Instance.lockWidgets = isLock;    
  }
  
  private void DoCreateCPView()
  { 
    // Skips when a view is already showing, widgets are locked or a button touch is still in
    // progress.
    if(GlobalSingletonBehaviourStd<AppState>.Instance.IsShowUIView || GlobalSingletonBehaviourStd<AppState>.Instance.lockWidgets || ButtonWidget.countTouchInProcess > 0)      
       return;             

    MgScreenFaderController.Run(MageAppFadingMode.OutContinued, fadingOutTime);      
         
      // Waits for the fade-out plus 0.25 s, which is 0.5 + 0.25 = 0.75 s with the defaults, so the
      // view is created after the fade-out has finished; the fade-in then runs even when nothing
      // listens for the create event.
      StartCoroutine(MgCoroutineHelper.WaitThenCallback(fadingOutTime+0.25f,
      delegate()
      {                  
      if(Messenger.eventTable.ContainsKey(AppState.EventTypes.cpCreateUIView))        
          Messenger.Broadcast<GameObject>(AppState.EventTypes.cpCreateUIView, parentUIView);                
      
        MgScreenFaderController.Run(MageAppFadingMode.In, fadingInTime);  
      }));
  }

  //+++++++++++++++ Cross-Promotion event handler   
  private void OnBeforeCreateUIView_CP()
  {    
    // Locks before the view appears; it stays locked until a cancel, failed-load or close handler
    // unlocks it.
    LockGameUI(true);    
  }
  
  private void OnCancelCreateUIView_CP()
  {
    if(Debug.isDebugBuild)
      Debug.Log("Cross-promotion: parental gate rejected".AddTime());
    
    LockGameUI(false);            
  }

  private void OnShowUIView_CP(bool isShow)
  {
    if(Debug.isDebugBuild)
      Debug.Log("Cross-promotion: load status...".AddTime() + isShow);
      
    // A successful load keeps the lock, which OnAfterCloseUIView_CP releases later.
    if(!isShow)
      LockGameUI(false);  
    else
    {
      if(Debug.isDebugBuild)        
        Debug.Log("префаб кросса загружен и отображается");
    }
  }
  
  private void OnAfterCloseUIView_CP()
  {           
    LockGameUI(false);          
  }
  //--------------- Cross-Promotion event handler endregion


  //++++++++++++++ IAP event handler
  private void OnBeforeCreateUIView_IAP()
  {
    LockGameUI(true);
    
    // Hidden here and shown again by each IAP and GFV unlock path, so hiding and showing stay
    // paired.
    if(hideStampWhenIAP)
      EnabledStamp(false);
  }
  
  private void OnCancelCreateUIView_IAP()
  {
    if(Debug.isDebugBuild)
      Debug.Log("IAP: parental gate rejected".AddTime());
    
    LockGameUI(false);        
    
    if(hideStampWhenIAP)
      EnabledStamp(true);
  }

  private void OnShowUIView_IAP(bool isShow)
  {
    if(Debug.isDebugBuild)
      Debug.Log("IAP: load status...".AddTime() + isShow);
      
    if(!isShow)
    {
      LockGameUI(false);          
      
      if(hideStampWhenIAP)
        EnabledStamp(true);
    }
  }
  
  /// <summary>
  /// The unlock and the stamp restore wait 0.2 s; refreshProduct doesn't affect them.
  /// </summary>
  private void OnCloseUIView_IAP(bool refreshProduct)
  {       
    StartCoroutine(MgCoroutineHelper.WaitThenCallback(0.2f,
        delegate()
        {   
          LockGameUI(false);
          if(hideStampWhenIAP)
            EnabledStamp(true);      
        }));             
  }

 // --------------- IAP events handler endregion

 //--------------- GFV events handler
  private void OnCloseUIView_GFV()
  {
    // Uses the same 0.2 s delayed unlock as OnCloseUIView_IAP and also honours hideStampWhenIAP.
    StartCoroutine(MgCoroutineHelper.WaitThenCallback(0.2f,
        delegate()
        {   
          LockGameUI(false);
          
          if(hideStampWhenIAP)            
            EnabledStamp(true);
        }));             

  }
 //-------------- GFV events handler
  public GameObject parentUIView;
  /// <summary>
  /// Turned on by Update once the Full_Unchain key reads 10.
  /// </summary>
  public GameObject bonus;

  public bool hideStampWhenIAP = true;
  /// <summary>
  /// Also sets how long DoCreateCPView waits before creating the view.
  /// </summary>
  public float fadingOutTime = 0.5f;   //лучше не менять это значнение. используется в запуске эффекта 
  public float fadingInTime = 0.5f;   //лучше не менять это значнение. используется в запуске эффекта 
  /// <summary>
  /// Referenced directly rather than found by path; Update hides it when Full_Unchain reads 10.
  /// </summary>
  public GameObject gObject_FREE_MAP;

  private bool _isListenIAPOrGFV;

  void Awake ()
  {
    // CROSS-PROMOTION SPECIFIC EVENT HANDLERS    
    Messenger.AddListener(AppState.EventTypes.cpBeforeCreateUIView, new Callback(OnBeforeCreateUIView_CP));            
    Messenger.AddListener(AppState.EventTypes.cpCancelCreateUIView, new Callback(OnCancelCreateUIView_CP));    
    Messenger.AddListener<bool>(AppState.EventTypes.cpShowUIView, new Callback<bool>(OnShowUIView_CP));
    Messenger.AddListener(AppState.EventTypes.cpAfterCloseUIView, new Callback(OnAfterCloseUIView_CP));            

    // check if this app is not full version
    _isListenIAPOrGFV = AppSettings.Instance.appInfo.ActiveAppType != MageAppType.Full;
    if(_isListenIAPOrGFV)
    {
      // subscribe IAP view    
      if(AppSettings.Instance.IAP.enabled)
      {
        Messenger.AddListener(AppState.EventTypes.iapBeforeCreateUIView, new Callback(OnBeforeCreateUIView_IAP));      
        Messenger.AddListener(AppState.EventTypes.iapCancelCreateUIView, new Callback(OnCancelCreateUIView_IAP));    
        Messenger.AddListener<bool>(AppState.EventTypes.iapShowUIView, new Callback<bool>(OnShowUIView_IAP));
        Messenger.AddListener<bool>(AppState.EventTypes.iapBeforeCloseUIView, new Callback<bool>(OnCloseUIView_IAP));                
      }
      else
      {
        // GFV events reuse the IAP before, cancel and show handlers, so both screens lock, unlock
        // and hide the stamp alike; only the close handler differs.
        Messenger.AddListener(AppState.EventTypes.gfvBeforeCreateUIView, new Callback(OnBeforeCreateUIView_IAP));            
        Messenger.AddListener(AppState.EventTypes.gfvCancelCreateUIView, new Callback(OnCancelCreateUIView_IAP));    
        Messenger.AddListener<bool>(AppState.EventTypes.gfvShowUIView, new Callback<bool>(OnShowUIView_IAP));
        Messenger.AddListener(AppState.EventTypes.gfvAfterCloseUIView, new Callback(OnCloseUIView_GFV));                
      }
    }
    
    // Runs after subscribing, so a switch to Full here doesn't undo the subscriptions made above.
    MillyFullPic();
    
    // Resets the shared lock flag and shows the stamp at start.
    GlobalSingletonBehaviourStd<AppState>.Instance.lockWidgets = false;
    if(Messenger.eventTable.ContainsKey(AppState.EventTypes.cpStampAction))
      Messenger.Broadcast<CPStampAction, bool>(AppState.EventTypes.cpStampAction, CPStampAction.Show, true);

    // Falls back to AppState's UI container as the parent for created views.
    if(parentUIView == null)
      parentUIView = GlobalSingletonBehaviourStd<AppState>.Instance.UIContainer;
  }

  void MillyFullPic() 
  {
    if(AppSettings.Instance.appInfo.ActiveAppType == MageAppType.Full) return;

    // PlayerPrefs.GetInt reads 0 for a missing key, so each test passes only once that key has
    // been saved with its number; all three together, with the menu present, switch the app type
    // to Full.
    if(PlayerPrefs.GetInt("Full5_Unchain") == 5 && PlayerPrefs.GetInt("Full4_Unchain") == 4 && PlayerPrefs.GetInt("Full3_Unchain") == 3 &&  GameObject.Find("MENU/BUTTONS")) // разблокирован промо режим
    {
       AppSettings.Instance.appInfo.ActiveAppType = MageAppType.Full; // становится фулом
    }
    else if (GameObject.Find("MENU/BUTTONS"))
    {
        Debug.Log ("---------");
        // Each unlocked key on its own shows its menu button and swaps the buy button for the
        // plain one.
        if(PlayerPrefs.GetInt("Full5_Unchain") == 5)
        {
            GameObject g = GameObject.Find("MENU/BUTTONS/Full5");
            g.SetActive(true);
        
            GameObject Tropa = GameObject.Find("MENU/MAPS/FREE_MAP/BUY_FROM/Form/buy_button5");
            Tropa.SetActive(false);
      
            GameObject button = GameObject.Find("MENU/MAPS/FREE_MAP/BUY_FROM/Form/button5");
            button.SetActive(true);
        }
          
        if(PlayerPrefs.GetInt("Full4_Unchain") == 4)
        {
            GameObject Full = GameObject.Find("MENU/BUTTONS/Full4");
            Full.SetActive(true);
        
            GameObject Full_buy = GameObject.Find("MENU/MAPS/FREE_MAP/BUY_FROM/Form/buy_button4");
            Full_buy.SetActive(false);
      
            GameObject Full_button = GameObject.Find("MENU/MAPS/FREE_MAP/BUY_FROM/Form/button4");
            Full_button.SetActive(true);
        }
          
        if(PlayerPrefs.GetInt("Full3_Unchain") == 3)
        {
            GameObject g = GameObject.Find("MENU/BUTTONS/Full3");
            g.SetActive(true);
        
            GameObject Rox = GameObject.Find("MENU/MAPS/FREE_MAP/BUY_FROM/Form/buy_button3");
            Rox.SetActive(false);
      
            GameObject button3 = GameObject.Find("MENU/MAPS/FREE_MAP/BUY_FROM/Form/button3");
            button3.SetActive(true);
        }
    }
  }
  
  void Update()
  {
    // Checked every frame, so the menu switches in the frame the key first reads 10, and the same
    // activations repeat each frame after that while it stays 10 and MENU/BUTTONS is found.
    if(PlayerPrefs.GetInt("Full_Unchain") == 10 &&  GameObject.Find("MENU/BUTTONS")) // разблокирован промо режим
    {
        Debug.Log("test");
      GameObject _full_map2 = GameObject.Find("MENU/MAPS/FULL_MAP");
      _full_map2.SetActive(true);
      
       gObject_FREE_MAP.SetActive(false);
      GameObject _full_button2 = GameObject.Find("MENU/BUTTONS/Full");
      _full_button2.SetActive(true);
      GameObject _free_button = GameObject.Find("MENU/BUTTONS/Free");
      _free_button.SetActive(false);
        GameObject cybernetic = GameObject.Find("MENU/LEGEND/CN");
        cybernetic.SetActive(true);
      bonus.SetActive(true);
    } 

    
    // When all three partial unlocks are present, the full map is also revealed and the first
    // object named FREE_MAP is hidden.
    if(PlayerPrefs.GetInt("Full5_Unchain") == 5 && PlayerPrefs.GetInt("Full4_Unchain") == 4 && PlayerPrefs.GetInt("Full3_Unchain") == 3  &&  GameObject.Find("MENU/BUTTONS")) // разблокирован промо режим
    {
      GameObject _full_map1 = GameObject.Find("MENU/MAPS/FULL_MAP");
      _full_map1.SetActive(true);

     GameObject free = GameObject.Find("FREE_MAP");
     free.SetActive(false);
      
      GameObject _full_button1 = GameObject.Find("MENU/BUTTONS/Full");
      _full_button1.SetActive(true);
    }   
  }
  
  /// <summary>
  /// Removes the IAP or GFV set that Awake added, even when the app has become Full since; reads the
  /// IAP flag again to choose which set, so any change to one side needs the same change on the other.
  /// </summary>
  void OnDestroy()
  {
    // region CROSS-PROMOTION       
    if(Messenger.eventTable.ContainsKey(AppState.EventTypes.cpBeforeCreateUIView))
      Messenger.RemoveListener(AppState.EventTypes.cpBeforeCreateUIView, new Callback(OnBeforeCreateUIView_CP));
    
    if(Messenger.eventTable.ContainsKey(AppState.EventTypes.cpCancelCreateUIView))
      Messenger.RemoveListener(AppState.EventTypes.cpCancelCreateUIView, new Callback(OnCancelCreateUIView_CP));
    
    if(Messenger.eventTable.ContainsKey(AppState.EventTypes.cpShowUIView))
      Messenger.RemoveListener<bool>(AppState.EventTypes.cpShowUIView, new Callback<bool>(OnShowUIView_CP));
    
    if(Messenger.eventTable.ContainsKey(AppState.EventTypes.cpAfterCloseUIView))
      Messenger.RemoveListener(AppState.EventTypes.cpAfterCloseUIView, new Callback(OnAfterCloseUIView_CP));    
    //-------------- Cross-Promotion events

    // check if the IAP or GFV set was added in Awake
    if(_isListenIAPOrGFV)
    { 
      // region IAP
      if(AppSettings.Instance.IAP.enabled)
      {
        if(Messenger.eventTable.ContainsKey(AppState.EventTypes.iapBeforeCreateUIView))        
            Messenger.RemoveListener(AppState.EventTypes.iapBeforeCreateUIView, new Callback(OnBeforeCreateUIView_IAP));
    
        if(Messenger.eventTable.ContainsKey(AppState.EventTypes.iapCancelCreateUIView))
          Messenger.RemoveListener(AppState.EventTypes.iapCancelCreateUIView, new Callback(OnCancelCreateUIView_IAP));
    
        if(Messenger.eventTable.ContainsKey(AppState.EventTypes.iapShowUIView))
          Messenger.RemoveListener<bool>(AppState.EventTypes.iapShowUIView, new Callback<bool>(OnShowUIView_IAP));
        
        if(Messenger.eventTable.ContainsKey(AppState.EventTypes.iapBeforeCloseUIView))
          Messenger.RemoveListener<bool>(AppState.EventTypes.iapBeforeCloseUIView, new Callback<bool>(OnCloseUIView_IAP));    
          
      }
      else
      {
        if(Messenger.eventTable.ContainsKey(AppState.EventTypes.gfvBeforeCreateUIView))        
            Messenger.RemoveListener(AppState.EventTypes.gfvBeforeCreateUIView, new Callback(OnBeforeCreateUIView_IAP));
    
        if(Messenger.eventTable.ContainsKey(AppState.EventTypes.gfvCancelCreateUIView))
          Messenger.RemoveListener(AppState.EventTypes.gfvCancelCreateUIView, new Callback(OnCancelCreateUIView_IAP));
    
        if(Messenger.eventTable.ContainsKey(AppState.EventTypes.gfvShowUIView))
          Messenger.RemoveListener<bool>(AppState.EventTypes.gfvShowUIView, new Callback<bool>(OnShowUIView_IAP));
          
        if(Messenger.eventTable.ContainsKey(AppState.EventTypes.gfvAfterCloseUIView))
          Messenger.RemoveListener(AppState.EventTypes.gfvAfterCloseUIView, new Callback(OnCloseUIView_GFV));    
      }
      //--------------- IAP events
    }
  }  
}
