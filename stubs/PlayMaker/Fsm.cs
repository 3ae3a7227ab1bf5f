// Stand-in for PlayMaker: a small working state machine (not the maker's code).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public class Fsm
    {
        class State
        {
            public string name;
            public readonly List<FsmStateAction> actions = new List<FsmStateAction>();
            public readonly Dictionary<string, string> transitions = new Dictionary<string, string>();
        }

        internal PlayMakerFSM owner;
        readonly List<State> states = new List<State>();
        readonly Dictionary<string, string> globalTransitions = new Dictionary<string, string>();
        State active;
        int entries; // counts state entries, so that a loop over actions stops once an event has left the state

        // The state entered on start; the first state added unless set.
        public string StartState { get; set; }

        public string ActiveStateName { get { return active != null ? active.name : null; } }

        public GameObject GetOwnerDefaultTarget(FsmOwnerDefault ownerDefault)
        {
            if (ownerDefault == null)
                return null;
            if (ownerDefault.OwnerOption == OwnerDefaultOption.UseOwner)
                return owner != null ? owner.gameObject : null;
            return ownerDefault.GameObject != null ? ownerDefault.GameObject.Value : null;
        }

        public void Event(FsmEvent fsmEvent)
        {
            if (fsmEvent != null)
                Event(fsmEvent.Name);
        }

        // Takes the active state's transition of that name, else a global one; else nothing happens.
        internal void Event(string eventName)
        {
            if (active == null || string.IsNullOrEmpty(eventName))
                return;
            string target;
            if (!active.transitions.TryGetValue(eventName, out target) && !globalTransitions.TryGetValue(eventName, out target))
                return;
            State left = active;
            active = null;
            foreach (var action in left.actions)
            {
                if (action.entered)
                {
                    action.entered = false;
                    action.OnExit();
                }
            }
            Enter(Find(target));
        }

        // --- building in code (the host, a test, a template) ---

        public void AddState(string name)
        {
            if (Find(name) != null)
                return;
            states.Add(new State { name = name });
            if (StartState == null)
                StartState = name;
        }

        // Adds a new action to a state: Reset() runs as when an action is added in the editor, the FSM
        // variables left unset are made (as serialized fields are), and then the builder sets its fields.
        public T AddAction<T>(string state, Action<T> set = null) where T : FsmStateAction, new()
        {
            AddState(state);
            var action = new T();
            action.Fsm = this;
            action.Reset();
            foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                Type type = field.FieldType;
                if (field.GetValue(action) != null)
                    continue;
                if (typeof(NamedVariable).IsAssignableFrom(type) || type == typeof(FsmOwnerDefault))
                    field.SetValue(action, Activator.CreateInstance(type));
                else if (type.IsArray && (typeof(NamedVariable).IsAssignableFrom(type.GetElementType()) || type.GetElementType() == typeof(FsmOwnerDefault)))
                    field.SetValue(action, Array.CreateInstance(type.GetElementType(), 0));
            }
            if (set != null)
                set(action);
            Find(state).actions.Add(action);
            return action;
        }

        public void AddTransition(string state, string eventName, string toState)
        {
            AddState(state);
            AddState(toState);
            Find(state).transitions[eventName] = toState;
        }

        public void AddGlobalTransition(string eventName, string toState)
        {
            AddState(toState);
            globalTransitions[eventName] = toState;
        }

        // --- running (called by PlayMakerFSM) ---

        internal void Start()
        {
            if (StartState != null)
                Enter(Find(StartState));
        }

        internal void Update()
        {
            State state = active;
            if (state == null)
                return;
            int entry = entries;
            foreach (var action in state.actions)
            {
                if (action.finished)
                    continue;
                action.OnUpdate();
                if (entries != entry)
                    return;
            }
            SendFinishedIfDone(state, entry);
        }

        // A copy for another FSM (a template's, or an instantiated one's): the same states, copies of the actions
        // (which share their FSM variable objects with the originals).
        internal Fsm CopyFor(PlayMakerFSM newOwner)
        {
            var copy = new Fsm { owner = newOwner, StartState = StartState };
            foreach (var pair in globalTransitions)
                copy.globalTransitions[pair.Key] = pair.Value;
            foreach (var state in states)
            {
                var stateCopy = new State { name = state.name };
                foreach (var pair in state.transitions)
                    stateCopy.transitions[pair.Key] = pair.Value;
                foreach (var action in state.actions)
                    stateCopy.actions.Add(action.CopyFor(copy));
                copy.states.Add(stateCopy);
            }
            return copy;
        }

        void Enter(State state)
        {
            active = state;
            int entry = ++entries;
            foreach (var action in state.actions)
                action.finished = false;
            foreach (var action in state.actions)
            {
                action.entered = true;
                action.OnEnter();
                if (entries != entry)
                    return;
            }
            SendFinishedIfDone(state, entry);
        }

        void SendFinishedIfDone(State state, int entry)
        {
            if (entries != entry || active != state)
                return;
            foreach (var action in state.actions)
            {
                if (!action.finished)
                    return;
            }
            Event("FINISHED");
        }

        State Find(string name)
        {
            return states.Find(s => s.name == name);
        }
    }
}
