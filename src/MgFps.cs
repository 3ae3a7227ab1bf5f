/*
 * Measures and shows the frame rate: Update adds each frame's rate, 1/unscaledDeltaTime, and every
 * updateInterval seconds stores the mean in _fps and resets; OnGUI draws that value in red while
 * isShowFps is set.
 */
using UnityEngine;

public class MgFps : MonoBehaviour
{
    public bool isShowFps = true;

    private float _lastInterval;
    private float _accum;
    private int _frames;
    private float _timeleft;
    private float _fps;
    public float updateInterval = 0.25f;

    private GUIStyle _labelStyle;
    public int fontSize = 32;

    public string fps { get { return _fps.ToString("f1"); } }

    private void Start()
    {
        Application.targetFrameRate = 60;
        _timeleft = updateInterval;
        _labelStyle = new GUIStyle
        {
            fontSize = fontSize,
            normal = {textColor = Color.red}
        };
    }

    private void Update()
    {
        _timeleft -= Time.unscaledDeltaTime;
        // Unscaled time keeps the reading meaningful when Time.timeScale is changed or set to
        // zero.
        _accum += 1f/Time.unscaledDeltaTime;
        ++_frames;
        if (_timeleft <= 0.0)
        {
            // This is a mean of per-frame rates, so frames of 0.02 s and 0.04 s give (50 + 25) / 2
            // = 37.5.
            _fps = _accum/_frames;
            _timeleft = updateInterval;
            _accum = 0.0f;
            _frames = 0;
        }
    }

    private void OnGUI()
    {
        if (isShowFps)
        {
            GUILayout.Label("  " + _fps.ToString("f1") + " fps", _labelStyle);
        }
    }
}
