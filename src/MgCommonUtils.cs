using UnityEngine;

/// <summary>
/// Общие утилиты: аспект экрана, размер камеры под UI, ссылки на приложения.
/// </summary>
public static class MgCommonUtils
{
    /// <summary>Базовый ортографический размер камеры, под который свёрстан UI (1024x768)</summary>
    public const float baseOrtographicSizeToUI = 768f;

    private const float aspectTolerance = 0.03f;

    private static readonly MageAppAspectRatio[] _aspects =
    {
        MageAppAspectRatio.Aspect5by4,
        MageAppAspectRatio.Aspect4by3,
        MageAppAspectRatio.Aspect3by2,
        MageAppAspectRatio.Aspect16by10,
        MageAppAspectRatio.Aspect16by9
    };

    private static readonly float[] _aspectValues = { 5f / 4f, 4f / 3f, 3f / 2f, 16f / 10f, 16f / 9f };

    private static MageAppAspectRatio _screenAspect = MageAppAspectRatio.AspectOthers;
    private static bool _screenAspectReady;

    /// <summary>Отношение длинной стороны к короткой (камеры или экрана)</summary>
    private static float GetAspect(Camera cam)
    {
        float aspect = cam != null ? cam.aspect : (float)Screen.width / Screen.height;
        return aspect >= 1f ? aspect : 1f / aspect;
    }

    /// <summary>Аспект камеры (null - экрана; результат для экрана запоминается до ResetAspect)</summary>
    public static MageAppAspectRatio GetAspectRatio(Camera cam)
    {
        if (cam == null && _screenAspectReady)
            return _screenAspect;

        float aspect = GetAspect(cam);
        MageAppAspectRatio result = MageAppAspectRatio.AspectOthers;
        for (int i = 0; i < _aspects.Length; i++)
        {
            if (Mathf.Abs(aspect - _aspectValues[i]) < aspectTolerance)
            {
                result = _aspects[i];
                break;
            }
        }

        if (cam == null)
        {
            _screenAspect = result;
            _screenAspectReady = true;
        }
        return result;
    }

    /// <summary>Индекс ближайшего аспекта: 0 - 4:3, 1 - 3:2, 2 - 16:10, 3 - 16:9</summary>
    public static int GetAspectRatioToIndex(Camera cam)
    {
        float aspect = GetAspect(cam);
        int index = 0;
        for (int i = 1; i < _aspects.Length; i++)
        {
            if (Mathf.Abs(aspect - _aspectValues[i]) < Mathf.Abs(aspect - _aspectValues[index]))
                index = i;
        }
        return Mathf.Max(0, (int)_aspects[index]);
    }

    /// <summary>Сброс запомненного аспекта экрана</summary>
    public static void ResetAspect()
    {
        _screenAspect = MageAppAspectRatio.AspectOthers;
        _screenAspectReady = false;
    }

    /// <summary>Ортографический размер камеры, при котором виден весь UI 4:3 (на широких экранах - базовый)</summary>
    public static float CalcCamSizeToUIView(Camera cam)
    {
        float aspect = cam != null ? cam.aspect : (float)Screen.width / Screen.height;
        if (aspect >= 4f / 3f)
            return baseOrtographicSizeToUI;
        return baseOrtographicSizeToUI * (4f / 3f) / aspect;
    }

    /// <summary>Масштаб объекта, свёрстанного в точках UI, для камеры</summary>
    public static float ScaleUnitToPoint(Camera cam)
    {
        return cam.orthographicSize / CalcCamSizeToUIView(cam);
    }

    /// <summary>Локальный адрес приложения (Android: имя пакета)</summary>
    public static string GetAppLocalUri(string appId)
    {
        return appId;
    }

    /// <summary>Открыть страницу приложения в магазине</summary>
    public static void GetAppInStore(string appId)
    {
        Application.OpenURL(AppSettings.Instance.appInfo.GetUriInStore(appId));
    }
}
