/*
 * Choice of Plus or Minus; by declaration order Plus is 0 and Minus is 1.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions {
    public enum Sign { Plus, Minus }
}
