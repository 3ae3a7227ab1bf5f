/*
 * Serializable action codes with None as zero; the others count up from one.
 */
using System;
using UnityEngine;

[System.Serializable]
public enum FVTAction {
    None = 0,
    CreateUIView,
    CloseUIView,
    OpenApp
}
