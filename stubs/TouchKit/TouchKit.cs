// Stand-in for TouchKit: the driver that feeds the stand-in Input to the gesture recognizers each frame (not the maker's code).
using System.Collections.Generic;
using UnityEngine;

public class TouchKit : MonoBehaviour
{
    static TouchKit _instance;
    internal static readonly List<TKAbstractGestureRecognizer> recognizers = new List<TKAbstractGestureRecognizer>();
    readonly Dictionary<int, TKTouch> _touches = new Dictionary<int, TKTouch>();

    // World units per screen pixel of the main camera (orthographic), else one.
    public Vector2 pixelsToUnityUnitsMultiplier
    {
        get
        {
            Camera cam = Camera.main;
            if (cam != null && cam.orthographic && Screen.height > 0)
            {
                float k = 2f * cam.orthographicSize / Screen.height;
                return new Vector2(k, k);
            }
            return Vector2.one;
        }
    }

    public static TouchKit instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("TouchKit");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<TouchKit>();
            }
            return _instance;
        }
    }

    public static void addGestureRecognizer(TKAbstractGestureRecognizer recognizer)
    {
        _ = instance;
        if (!recognizers.Contains(recognizer)) recognizers.Add(recognizer);
    }

    public static void removeGestureRecognizer(TKAbstractGestureRecognizer recognizer)
    {
        recognizers.Remove(recognizer);
    }

    internal static void ResetAll()
    {
        recognizers.Clear();
        _instance = null;
    }

    void Update()
    {
        if (Input.touchCount > 0)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch t = Input.GetTouch(i);
                Feed(t.fingerId, t.position, t.phase);
            }
            return;
        }
        // the mouse as one touch
        Vector2 pos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        if (Input.GetMouseButtonDown(0)) Feed(-1, pos, TouchPhase.Began);
        else if (Input.GetMouseButton(0)) Feed(-1, pos, TouchPhase.Moved);
        if (Input.GetMouseButtonUp(0)) Feed(-1, pos, TouchPhase.Ended);
    }

    void Feed(int fingerId, Vector2 pos, TouchPhase phase)
    {
        TKTouch touch;
        if (phase == TouchPhase.Began || !_touches.TryGetValue(fingerId, out touch))
        {
            if (phase != TouchPhase.Began) return;
            touch = new TKTouch { position = pos, previousPosition = pos, startPosition = pos, startTime = Time.time };
            _touches[fingerId] = touch;
        }
        else
        {
            touch.previousPosition = touch.position;
            touch.position = pos;
            if (phase == TouchPhase.Moved && touch.previousPosition == pos) phase = TouchPhase.Stationary;
        }
        touch.phase = phase;
        if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled) _touches.Remove(fingerId);

        foreach (TKAbstractGestureRecognizer r in recognizers.ToArray())
        {
            if (r.enabled) r.Feed(touch);
        }
    }
}

public class TKTouch
{
    public Vector2 position;
    public Vector2 previousPosition;
    public Vector2 startPosition;
    public float startTime;
    public TouchPhase phase;
}
