/*
 * Checks the distance between two objects every frame and sends Exit when it passes the threshold
 * in the chosen direction. Both objects are fetched once on entry and then reused. The action
 * never finishes by itself, so it runs until a transition leaves the state.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class RZ_GetDistance : FsmStateAction
    {
        public FsmOwnerDefault GOfrom;
        public FsmOwnerDefault GOto;
        public FsmFloat targetDistance;
        public FsmEvent Exit;
        public Distance GreaterLess;

        private GameObject from;
        private GameObject to;
        private Vector2 fromPos;
        private Vector2 toPos;
        private float distance;

        public override void OnEnter()
        {
            from = Fsm.GetOwnerDefaultTarget(GOfrom);
            to = Fsm.GetOwnerDefaultTarget(GOto);
        }

        public override void OnUpdate()
        {
            // Turning the positions into Vector2 drops z, so only x and y count; for example,
            // (0,0,5) and (1,1,0) are about 1.41 apart.
            fromPos = from.transform.position;
            toPos = to.transform.position;

            distance = Vector2.Distance(fromPos, toPos);

            switch (GreaterLess)
            {
                case Distance.Greater:
                    if (distance >= targetDistance.Value)
                    {
                        Fsm.Event(Exit);
                    }
                    break;
                case Distance.Less:
                    if (distance <= targetDistance.Value)
                    {
                        Fsm.Event(Exit);
                    }
                    break;
            }
        }
    }
}
