/*
 * Chooses between the owner and a specified GameObject, numbered 0 and 1.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Ecosystem.Utils {
    public enum OwnerSelectionOptions {
        Owner,
        SpecifyGameObject,
    }
}
