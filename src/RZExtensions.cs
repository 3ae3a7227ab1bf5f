/*
 * Adds a Contains extension for arrays that scans from the start and compares items with Equals.
 */
using UnityEngine;
using System;

public static class RZExtensions
{
    /// <summary>
    /// Value containment
    /// </summary>
    public static bool Contains<T>(this T[] array, T element)
    {
        for (int i = 0; i < array.Length; i++)
        {
            // A null item throws here, because Equals is called on the array element.
            if (array[i].Equals(element))
                return true;
        }
        return false;
    }
}
