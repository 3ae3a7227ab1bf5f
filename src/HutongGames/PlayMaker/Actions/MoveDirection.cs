/*
 * Two-way choice, Left or Right, numbered 0 and 1 by declaration order.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions {
    public enum MoveDirection { Left, Right }
}
