using Mage.Effects;
using UnityEngine;

/// <summary>
/// Полноэкранное затемнение: Out/OutContinued - затемняет и держит экран тёмным, In/InContinued - возвращает сцену.
/// Пока затемнение идет или экран тёмный, в AppState установлен режим FadingView.
/// </summary>
public class MgScreenFaderController : GlobalSingletonBehaviourStd<MgScreenFaderController>
{
    private float _alpha;
    private float _fromAlpha;
    private float _toAlpha;
    private float _startTime;
    private float _fadingTime;
    private bool _isRun;

    public static void Run(MageAppFadingMode mode, float time)
    {
        Instance.DoRun(mode, time);
    }

    private void DoRun(MageAppFadingMode mode, float time)
    {
        _fromAlpha = _alpha;
        _toAlpha = (mode == MageAppFadingMode.Out || mode == MageAppFadingMode.OutContinued) ? 1f : 0f;
        _startTime = Time.time;
        _fadingTime = time;
        _isRun = true;

        AppState.Instance.UIViewMode |= MageAppUIViewMode.FadingView;
    }

    private void Update()
    {
        if (!_isRun)
        {
            return;
        }

        float t = (_fadingTime > 0f) ? (Time.time - _startTime) / _fadingTime : 1f;
        _alpha = Mathf.Lerp(_fromAlpha, _toAlpha, t);

        if (t < 1f)
        {
            return;
        }

        _isRun = false;

        //Сцена снова видна - снимаем режим затемнения
        if (_alpha <= 0f)
        {
            AppState.Instance.UIViewMode &= ~MageAppUIViewMode.FadingView;
        }
    }
}
