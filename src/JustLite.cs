/*
 * Removes its game object in Awake when the active app type is Full.
 */
using UnityEngine;
using Mage;

public class JustLite : MonoBehaviour 
{
	void Awake()
	{
		if (AppSettings.Instance.appInfo.ActiveAppType == MageAppType.Full)
		{
			this.gameObject.SetActive(false);
			GameObject.Destroy(this.gameObject);
		}
	}
}
