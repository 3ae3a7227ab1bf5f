// Stand-in for TouchKit: the gesture recognizers that src uses, recognizing from TKTouch feeds (not the maker's code).
using System;
using UnityEngine;

public enum TKGestureRecognizerState { Possible, Began, Failed, Recognized, Ended = Recognized }

[Flags]
public enum TKSwipeDirection { Left = 1, Right = 2, Up = 4, Down = 8, Horizontal = Left | Right }

public struct TKRect
{
    public float x, y, width, height;

    public TKRect(float x, float y, float width, float height)
    {
        this.x = x; this.y = y; this.width = width; this.height = height;
    }

    public bool contains(Vector2 point)
    {
        return point.x >= x && point.x <= x + width && point.y >= y && point.y <= y + height;
    }
}

public abstract class TKAbstractGestureRecognizer
{
    // Distances are given in centimetres of the screen.
    protected static float PixelsPerCm { get { return (Screen.dpi > 0 ? Screen.dpi : 160f) / 2.54f; } }

    public bool enabled = true;
    public TKRect? boundaryFrame = null;
    public TKGestureRecognizerState state = TKGestureRecognizerState.Possible;
    protected TKTouch _touch;
    Vector2 _location;

    public Vector2 touchLocation() { return _location; }

    internal void Feed(TKTouch touch)
    {
        if (touch.phase == TouchPhase.Began)
        {
            // Only one touch is followed at a time, and a second finger that begins meanwhile is
            // ignored, whereas TouchKit's recognizers keep a list of tracked touches.
            if (_touch != null) return;
            if (boundaryFrame.HasValue && !boundaryFrame.Value.contains(touch.position)) return;
            _touch = touch;
            _location = touch.position;
            state = TKGestureRecognizerState.Possible;
            touchBegan(touch);
            return;
        }
        if (touch != _touch) return;
        _location = touch.position;
        if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
        {
            _touch = null;
            touchEnded(touch);
        }
        else touchMoved(touch);
    }

    protected virtual void touchBegan(TKTouch touch) { }
    protected virtual void touchMoved(TKTouch touch) { }
    protected virtual void touchEnded(TKTouch touch) { }
}

/// <summary>
/// This recognizes one tap of one finger only. TouchKit's tap recognizer also has settings for the
/// number of taps and of touches required, which this stub lacks.
/// </summary>
public class TKTapRecognizer : TKAbstractGestureRecognizer
{
    public event Action<TKTapRecognizer> gestureRecognizedEvent;
    float _maxDuration;
    float _maxDelta;

    public TKTapRecognizer(float maxDurationForTapConsideration, float maxDeltaMovementForTapConsiderationCm)
    {
        _maxDuration = maxDurationForTapConsideration;
        _maxDelta = maxDeltaMovementForTapConsiderationCm * PixelsPerCm;
    }

    protected override void touchMoved(TKTouch touch)
    {
        if ((touch.position - touch.startPosition).magnitude > _maxDelta) state = TKGestureRecognizerState.Failed;
    }

    protected override void touchEnded(TKTouch touch)
    {
        if (state == TKGestureRecognizerState.Possible && Time.time - touch.startTime <= _maxDuration
            && (touch.position - touch.startPosition).magnitude <= _maxDelta)
        {
            state = TKGestureRecognizerState.Recognized;
            if (gestureRecognizedEvent != null) gestureRecognizedEvent(this);
        }
        else state = TKGestureRecognizerState.Failed;
    }
}

public class TKPanRecognizer : TKAbstractGestureRecognizer
{
    public event Action<TKPanRecognizer> gestureRecognizedEvent;
    public event Action<TKPanRecognizer> gestureCompleteEvent;
    // Movement since the previous event (since the touch began, for the first one); at the end, the last movement.
    public Vector2 deltaTranslation;
    float _minDistance;
    Vector2 _last;

    public TKPanRecognizer(float minPanDistanceCm)
    {
        _minDistance = minPanDistanceCm * PixelsPerCm;
    }

    protected override void touchBegan(TKTouch touch)
    {
        _last = touch.position;
        deltaTranslation = Vector2.zero;
    }

    protected override void touchMoved(TKTouch touch)
    {
        if (state == TKGestureRecognizerState.Possible && (touch.position - touch.startPosition).magnitude >= _minDistance)
            state = TKGestureRecognizerState.Began;
        if (state != TKGestureRecognizerState.Began || touch.position == _last) return;
        deltaTranslation = touch.position - _last;
        _last = touch.position;
        if (gestureRecognizedEvent != null) gestureRecognizedEvent(this);
    }

    protected override void touchEnded(TKTouch touch)
    {
        if (state != TKGestureRecognizerState.Began) { state = TKGestureRecognizerState.Failed; return; }
        if (touch.position != _last) deltaTranslation = touch.position - _last;
        state = TKGestureRecognizerState.Ended;
        if (gestureCompleteEvent != null) gestureCompleteEvent(this);
    }
}

public class TKSwipeRecognizer : TKAbstractGestureRecognizer
{
    public event Action<TKSwipeRecognizer> gestureRecognizedEvent;
    public TKSwipeDirection completedSwipeDirection;
    // Pixels a second along the swipe.
    public float swipeVelocity;
    TKSwipeDirection _directions;
    float _minDistance;
    float _maxDuration;

    public TKSwipeRecognizer(TKSwipeDirection swipesToDetect, float minimumDistanceCm, float timeToSwipe)
    {
        _directions = swipesToDetect;
        _minDistance = minimumDistanceCm * PixelsPerCm;
        _maxDuration = timeToSwipe;
    }

    protected override void touchEnded(TKTouch touch)
    {
        Vector2 d = touch.position - touch.startPosition;
        float duration = Time.time - touch.startTime;
        TKSwipeDirection dir = Mathf.Abs(d.x) >= Mathf.Abs(d.y)
            ? (d.x < 0 ? TKSwipeDirection.Left : TKSwipeDirection.Right)
            : (d.y < 0 ? TKSwipeDirection.Down : TKSwipeDirection.Up);
        float distance = Mathf.Max(Mathf.Abs(d.x), Mathf.Abs(d.y));
        if ((_directions & dir) == 0 || distance < _minDistance || duration > _maxDuration)
        {
            state = TKGestureRecognizerState.Failed;
            return;
        }
        completedSwipeDirection = dir;
        swipeVelocity = distance / Mathf.Max(duration, Time.deltaTime);
        state = TKGestureRecognizerState.Recognized;
        if (gestureRecognizedEvent != null) gestureRecognizedEvent(this);
    }
}

public class TKLongPressRecognizer : TKAbstractGestureRecognizer
{
    public event Action<TKLongPressRecognizer> gestureRecognizedEvent;
    public event Action<TKLongPressRecognizer> gestureCompleteEvent;
    float _minDuration;
    float _allowableMovement;

    public TKLongPressRecognizer(float minimumPressDuration, float allowableMovementCm)
    {
        _minDuration = minimumPressDuration;
        _allowableMovement = allowableMovementCm * PixelsPerCm;
    }

    protected override void touchMoved(TKTouch touch)
    {
        if (state == TKGestureRecognizerState.Failed) return;
        if ((touch.position - touch.startPosition).magnitude > _allowableMovement)
        {
            if (state == TKGestureRecognizerState.Began && gestureCompleteEvent != null) gestureCompleteEvent(this);
            state = TKGestureRecognizerState.Failed;
        }
        else if (state == TKGestureRecognizerState.Possible && Time.time - touch.startTime >= _minDuration)
        {
            state = TKGestureRecognizerState.Began;
            if (gestureRecognizedEvent != null) gestureRecognizedEvent(this);
        }
    }

    protected override void touchEnded(TKTouch touch)
    {
        if (state == TKGestureRecognizerState.Began)
        {
            state = TKGestureRecognizerState.Ended;
            if (gestureCompleteEvent != null) gestureCompleteEvent(this);
        }
        else state = TKGestureRecognizerState.Failed;
    }
}

/// <summary>
/// This fires onEnteredEvent only for a touch that begins inside the frame. TouchKit's version also
/// reports a touch that moves into the frame later and has an exited event, and this stub has
/// neither.
/// </summary>
public class TKAnyTouchRecognizer : TKAbstractGestureRecognizer
{
    public event Action<TKAnyTouchRecognizer> onEnteredEvent;

    public TKAnyTouchRecognizer(TKRect frame)
    {
        boundaryFrame = frame;
    }

    protected override void touchBegan(TKTouch touch)
    {
        state = TKGestureRecognizerState.Began;
        if (onEnteredEvent != null) onEnteredEvent(this);
    }

    protected override void touchEnded(TKTouch touch)
    {
        state = TKGestureRecognizerState.Ended;
    }
}
