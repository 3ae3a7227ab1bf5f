/*
 * Contract for state actions receiving 2D collision enter, exit and stay callbacks, each given
 * Unity's Collision2D.
 */
using UnityEngine;

namespace HutongGames.PlayMaker {
    public interface IFsmCollider2DStateAction {
        void DoCollisionEnter2D(Collision2D collisionInfo);
        void DoCollisionExit2D(Collision2D collisionInfo);
        void DoCollisionStay2D(Collision2D collisionInfo);
    }
}
