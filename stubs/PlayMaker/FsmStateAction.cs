// Stand-in for PlayMaker: the base class of FSM actions (not the maker's code).
using UnityEngine;

namespace HutongGames.PlayMaker
{
    // No members named Name, Owner, gameObject or GameObject: actions declare fields with those names.
    public abstract class FsmStateAction
    {
        internal bool entered;
        internal bool finished;

        public Fsm Fsm { get; internal set; }

        public virtual void Reset() { }

        public virtual void OnEnter() { }

        public virtual void OnUpdate() { }

        public virtual void OnExit() { }

        public virtual string ErrorCheck() { return null; }

        // After Finish, OnUpdate is no longer called; a state whose actions have all finished sends FINISHED.
        public void Finish() { finished = true; }

        internal FsmStateAction CopyFor(Fsm fsm)
        {
            var copy = (FsmStateAction)MemberwiseClone();
            copy.Fsm = fsm;
            copy.entered = false;
            copy.finished = false;
            return copy;
        }
    }

    public abstract class ComponentAction<T> : FsmStateAction where T : Component
    {
    }
}
