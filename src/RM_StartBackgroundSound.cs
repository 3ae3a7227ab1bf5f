/*
 * Starts the AudioSource on this object playing once, when the component starts.
 */
using UnityEngine;

public class RM_StartBackgroundSound : MonoBehaviour {
    void Start () {
        transform.GetComponent<AudioSource>().Play();
    }
}
