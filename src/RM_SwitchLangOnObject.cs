/*
 * Shows only the direct child whose name matches the current language, compared
 * case-insensitively, and hides its siblings. The language comes from a global FSM string or from
 * AppState. This runs on every enable and again in Start; unless dontDestroy is set, Start then
 * removes the component, so later enables no longer switch. When no child matches, all children
 * keep their current state.
 */
using UnityEngine;
using HutongGames.PlayMaker;

public class RM_SwitchLangOnObject : MonoBehaviour
{
    GameObject needLangObj;
    public bool isTakeFromAppLangVariable;
    public bool dontDestroy;

    /// <summary>
    /// Searches direct children only and returns the first match by index, or null when there is
    /// none; childName must not be null because ToLower is called on it.
    /// </summary>
    GameObject FindChild(GameObject parent, string childName)
    {
        for (int ii = 0; ii < parent.transform.childCount;ii++ )
		{
			if(parent.transform.GetChild(ii).name.ToLower()==childName.ToLower())
				return parent.transform.GetChild(ii).gameObject;
		}

		return null;
	}

	void Start ()
    {
        if (isTakeFromAppLangVariable)
            needLangObj = FindChild(gameObject, FsmVariables.GlobalVariables.GetFsmString("FunnyFoods/AppLangForTextOnly").Value);
        else
            needLangObj = FindChild(gameObject, GlobalSingletonBehaviourStd<AppState>.Instance.CurrentLangStr);

        if(needLangObj!=null)
		{
			// All children are hidden first, including the match, which is then switched back on.
			for(int ii=0;ii<transform.childCount;ii++)
				transform.GetChild(ii).gameObject.SetActive(false);
			needLangObj.SetActive(true);
		}

        if (!dontDestroy)
        {
            var toDestroy = transform.GetComponent<RM_SwitchLangOnObject>();
            Destroy(toDestroy);
        }
    }

    void OnEnable()
    {
        if (isTakeFromAppLangVariable)
            needLangObj = FindChild(gameObject, FsmVariables.GlobalVariables.GetFsmString("FunnyFoods/AppLangForTextOnly").Value);
        else
            needLangObj = FindChild(gameObject, GlobalSingletonBehaviourStd<AppState>.Instance.CurrentLangStr);
        if (needLangObj != null)
        {
            for (int ii = 0; ii < transform.childCount; ii++)
                transform.GetChild(ii).gameObject.SetActive(false);
            needLangObj.SetActive(true);
        }
    }
}
