/*
 * When the Escape key is released, sends FunnyFoods/Pause to the PlayMakerFSM on the objects named
 * back and closeButton; if both exist, both get the event in the same frame.
 */
using UnityEngine;

public class RM_AndroidBackButtonEvent : MonoBehaviour
{
    private GameObject go;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            Debug.Log("GetKeyUp(KeyCode.Escape)");
            if ((go = GameObject.Find("back")) != null)
            {
                Debug.Log("GetKeyUp GameObject.Find back");
                go.GetComponent<PlayMakerFSM>().SendEvent("FunnyFoods/Pause");
            }

            if ((go = GameObject.Find("closeButton")) != null)
            {
                go.GetComponent<PlayMakerFSM>().SendEvent("FunnyFoods/Pause");
            }
        }
    }
}
