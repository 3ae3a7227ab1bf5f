/*
 * Fades out the AudioSource on this object linearly over timeForMute seconds, then destroys the
 * object.
 */
using UnityEngine;


public class RM_MuteAndDestroy : MonoBehaviour
{
    public float timeForMute = 0.1f;
    private AudioSource _as;
    private float _currentVolume;
    private float _delta;
    private float _timer;

    // Use this for initialization
    void Start()
    {
        _as = transform.GetComponent<AudioSource>();
        _currentVolume = _as.volume;
        _timer = 0.0f;
    }

    // Update is called once per frame
    void Update()
    {
        _timer += Time.deltaTime;
        if (_timer < timeForMute)
        {
            // Removes startVolume/timeForMute per second, so volume 1, timeForMute 0.1 and a 0.02
            // s frame take off 0.2 per frame.
            _as.volume -= (Time.deltaTime * _currentVolume) / timeForMute;
        }
        else
        {
            Destroy(transform.gameObject);
        }
    }
}
