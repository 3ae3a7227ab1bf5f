/*
 * Four event targets: owner, a GameObject, broadcast to all, or an FsmComponent.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Ecosystem.Utils {
    public enum ProxyEventTarget {
        Owner,
        GameObject,
        BroadCastAll,
        FsmComponent,
    }
}
