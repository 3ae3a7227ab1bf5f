/*
 * Serializable purchase-flow actions with None as zero and the rest counting up from one.
 */
using UnityEngine;

[System.Serializable]
public enum IAPAction {
    None = 0,
    Close,
    Restore,
    Purchase,
    PurchaseFull,
    PurchaseAll,
    PurchasePick
}
