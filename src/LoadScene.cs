/*
 * Waits for this object's Animation to stop, then runs a one-time coroutine. On the first run in
 * the process, that coroutine points AppState at the main scene. It then waits up to 7 seconds for
 * CPStateController to reach Ready or Stop and loads AppState's loadingSceneIndex.
 */
using UnityEngine;
using System.Collections;


public class LoadScene : MonoBehaviour
{
  private bool _isLoadingLevel;
  private Animation _thisAnim;
  private TextMesh _errorMessage;

  // variable to decide if the animation is played on the start of the
  // application or if it plays only after it finished preload.
  static bool _isFirstRun = true;

  IEnumerator AsyncLoadLevel()
  {
    // _isLoadingLevel is never reset, so later Update calls don't start a second load.
    if (_isLoadingLevel)
      yield break;
    
    _isLoadingLevel = true;
    
    _thisAnim = null;
    
    if (_isFirstRun)
    {
      int loaderCode = ObbDownloader();
        
      // 0 continues; -1 shows an error text and starts WaitQuit; -2 reloads scene 0 after 2 s; any
      // failure leaves this loader idle.
      if (loaderCode == 0)
      {          
        _isFirstRun = false;
        
        GlobalSingletonBehaviourStd<AppState>.Instance.loadingSceneIndex = AppSettings.Instance.Scene.MainIndex;
        
        yield return new WaitForSeconds(0.2f);
      }
      else
      {
        if (loaderCode == -1)
        {
          if(_errorMessage != null)
            _errorMessage.text = "External storage is not available!";
          StartCoroutine(WaitQuit(5));
        }
        else if(loaderCode == -2 )
        {
          yield return new WaitForSeconds(2);
            Application.LoadLevel(0);
        }
        yield break;
      }
    }
    else
    {
      // Later runs keep the scene index already stored in AppState and free unused assets.
      Resources.UnloadUnusedAssets();
    }
    
    yield return new WaitForSeconds(0.2f);

    // Polls every 0.5 s for at most 7 s, which is up to 14 waits.
    float waitTimeLeft = 7f;

    while ( GlobalSingletonBehaviourStd<CPStateController>.Instance.UpdateState != DLCLoader.LoadingState.Ready && 
            GlobalSingletonBehaviourStd<CPStateController>.Instance.UpdateState != DLCLoader.LoadingState.Stop && 
            waitTimeLeft > 0)
    {
      yield return new WaitForSeconds(0.5f);

      waitTimeLeft -= 0.5f;
    }

    Application.LoadLevel(GlobalSingletonBehaviourStd<AppState>.Instance.loadingSceneIndex);
  }

  int ObbDownloader()
  {
    return 0;
  }

  IEnumerator WaitQuit (int timeToWait)
  {
    yield break;
  }

  void Awake()
  {
    _thisAnim = null;
    _errorMessage = null;
    
    _isLoadingLevel = false;
    
    _thisAnim = GetComponent<Animation>();
    
    var textObj = GameObject.Find("errorMessage");
    
    if(textObj != null)
      _errorMessage = textObj.GetComponent<TextMesh>();
    
    // _isFirstRun is static, so on later visits the animation is stopped at once and the first
    // Update starts loading.
    if(!_isFirstRun && _thisAnim != null)
    {
      _thisAnim.Stop();
    }
  }

  void Update() 
  {
    if (_isLoadingLevel)
      return;
    
    // Without an Animation component the load never starts.
    if(_thisAnim != null && !_thisAnim.isPlaying)
    {
        StartCoroutine(AsyncLoadLevel());
    }
  }
}
