/*
 * Declares three small enums: good or bad, ON or OFF, and two UAnalParameters names.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions {
    public enum GoodOrBad { good, bad, }

    public enum Status { ON, OFF, }

    public enum UAnalParameters { gameName, action, }
}
