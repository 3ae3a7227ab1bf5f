/*
 * Lists tween kinds from all through look, numbered by declaration order from zero.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public enum iTweenFSMType {
        all,
        move,
        rotate,
        scale,
        shake,
        position,
        value,
        look,
}
