/*
 * Moves the owner in a straight line to a target over a fixed time, then fires FinishEv and
 * finishes. OnExit also places the object on the target, so leaving the state early still ends at
 * the destination.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Monster_Transform")]
    public class MoveToPositionByTime : FsmStateAction
    {
        [RequiredField]
        public FsmOwnerDefault gameObject;
        public FsmFloat Xpos;
        public FsmFloat Ypos;
        public FsmFloat Zpos;
        public FsmFloat time;
        public FsmBool X;
        public FsmBool Y;
        public FsmBool Z;

        public FsmEvent FinishEv;

        private Vector3 StartPos, Pos;

        private float t=0f;

        GameObject go;

        public override void OnEnter()
        {
            go=Fsm.GetOwnerDefaultTarget(gameObject);
            Pos=go.transform.position;
          
            // A coordinate is replaced when it is non-zero or when its X, Y or Z flag is set. The
            // flag is how to move to exactly 0 on that axis.
            if (Xpos.Value!=0 || X.Value) Pos.x=Xpos.Value;
            if (Ypos.Value!=0 || Y.Value) Pos.y=Ypos.Value;
            if (Zpos.Value!=0 || Z.Value) Pos.z=Zpos.Value;
            t=0f;
            StartPos=go.transform.position;
        }

        public override void OnUpdate()
        {
            t+=Time.deltaTime;
            // Movement is linear in time: with time 2, the object is a quarter of the way after
            // 0.5 s.
            go.transform.position=StartPos+(t/time.Value)*(Pos-StartPos);
            if (t>time.Value) 
            {
              go.transform.position=Pos;
              Fsm.Event(FinishEv);
                Finish();
            }
        }
        public override void OnExit()
        {
            go.transform.position=Pos;
        }
    }
}
