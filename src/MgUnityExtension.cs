using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Расширения для Unity объектов и коллекций
/// </summary>
public static class MgUnityExtension
{
    /// <summary>Источник нажатия</summary>
    public enum MouseTouch
    {
        MouseButton = 0
    }

    /// <summary>Строка с отметкой времени (для логов)</summary>
    public static string AddTime(this string text)
    {
        return string.Format("[{0:F3}] {1}", Time.time, text);
    }

    /// <summary>Поиск дочернего объекта по имени во всей иерархии (сначала прямые потомки, потом глубже)</summary>
    public static GameObject FindChild(this GameObject parent, string name)
    {
        if (parent == null)
            return null;

        Transform tr = parent.transform;
        for (int i = 0; i < tr.childCount; i++)
        {
            Transform child = tr.GetChild(i);
            if (child.name == name)
                return child.gameObject;
        }

        for (int i = 0; i < tr.childCount; i++)
        {
            GameObject found = tr.GetChild(i).gameObject.FindChild(name);
            if (found != null)
                return found;
        }

        return null;
    }

    /// <summary>Значение по ключу, иначе значение по умолчанию</summary>
    public static V SafeGet<K, V>(this Dictionary<K, V> dict, K key, V defValue = default(V))
    {
        V value;
        if (dict != null && dict.TryGetValue(key, out value))
            return value;
        return defValue;
    }

    /// <summary>Значение по ключу, иначе значение по ключу по умолчанию</summary>
    public static V SafeGetByDefKey<K, V>(this Dictionary<K, V> dict, K key, K defKey)
    {
        V value;
        if (dict != null && (dict.TryGetValue(key, out value) || dict.TryGetValue(defKey, out value)))
            return value;
        return default(V);
    }
}
