using System.Collections;
using UnityEngine;

/// <summary>
/// Поддержка сопрограмм: с без аргументами
/// </summary>
public static class MgCoroutineHelper
{
    /// <summary>Ожидание и потом выполнение</summary>
    /// <param name="time">через сколько секунд в следующем кадре после старта выполнить callback метод</param>
    /// <param name="callback"></param>
    /// <returns></returns>
    public static IEnumerator WaitThenCallback(float time, System.Action callback)
    {
        yield return new WaitForSeconds(time);
        if (callback != null)
            callback();
    }

    /// <summary>Ожидание заданного числа кадров и потом выполнение</summary>
    /// <param name="frame">через сколько кадров выполнить callback метод</param>
    /// <param name="callback"></param>
    /// <returns></returns>
    public static IEnumerator WaitThenCallback(int frame, System.Action callback)
    {
        int i = 0;
        while (i < frame)
        {
            yield return null; // skip 1 frame
            i++;
        }
        if (callback != null)
            callback();
    }

    /// <summary>Ожидание завершения кадра и потом выполнение</summary>
    /// <param name="callback"></param>
    /// <returns></returns>
    public static IEnumerator WaitEndOfFrameThenCallback(System.Action callback)
    {
        yield return new WaitForEndOfFrame();
        if (callback != null)
            callback();
    }
}
