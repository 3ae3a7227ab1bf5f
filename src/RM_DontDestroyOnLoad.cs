/*
 * Keeps the first instance alive across scene loads and destroys any later copy in Awake, using
 * the static field as the marker.
 */
using UnityEngine;

public class RM_DontDestroyOnLoad : MonoBehaviour
{
    public static GameObject checkDuplication;

	void Awake()
	{
	    if (checkDuplication != null)
	    {
			Destroy(transform.gameObject);
		}
	    else
	    {
            DontDestroyOnLoad(transform.gameObject);
			checkDuplication = gameObject;
		}
	}
}
