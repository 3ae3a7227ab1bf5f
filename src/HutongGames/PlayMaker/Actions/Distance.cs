/*
 * Two-way choice, Greater or Less, numbered 0 and 1 by declaration order.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions {
    public enum Distance { Greater, Less }
}
