/*
 * Language codes cn and en with explicit values 0 and 1.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public enum ReadyLanguages {
        cn = 0,
        en = 1,
    }
}
