/*
 * Moves the owner in a straight line at constant speed towards a target built from Xpos, Ypos and
 * Zpos, and fires FinishEv on arrival. The travel time is computed once on entry from distance and
 * speed. Each frame then places the object by the elapsed fraction of that time.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Monster_Transform")]
    public class MoveToPosBySpeed : FsmStateAction
    {
        [RequiredField]
        public FsmOwnerDefault gameObject;
        public FsmFloat Xpos;
        public FsmFloat Ypos;
        public FsmFloat Zpos;

        public FsmFloat speed;

        public FsmEvent FinishEv;

        private Vector3 StartPos, Pos;

        private float t=0f,time;

        GameObject go;

        public float range(Vector3 A)
        {
            return (Mathf.Sqrt(A.x * A.x + A.y * A.y+A.z * A.z));
        }
        public override void OnEnter()
        {
            go=Fsm.GetOwnerDefaultTarget(gameObject);
            Pos=go.transform.position;

            // A zero coordinate means keep the current value, so the target cannot be exactly 0 on
            // an axis.
            if (Xpos.Value!=0) Pos.x=Xpos.Value;
            if (Ypos.Value!=0) Pos.y=Ypos.Value;
            if (Zpos.Value!=0) Pos.z=Zpos.Value;
            StartPos=go.transform.position;
            // E.g. a distance of 10 at speed 5 gives 2 s.
            time=range(Pos-StartPos)/speed.Value;
            t=0f;
        }

        public override void OnUpdate()
        {
            t+=Time.deltaTime;
            go.transform.position=StartPos+(t/time)*(Pos-StartPos);
            // On arrival the object snaps to Pos, which removes the last frame's overshoot.
            if (t>time) 
            {
              go.transform.position=Pos;
              Fsm.Event(FinishEv);
            }
        }
    }
}
