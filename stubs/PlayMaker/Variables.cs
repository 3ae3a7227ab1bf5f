// Stand-in for PlayMaker: FSM variables, events and global variables (not the maker's code).
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    // A variable is "None" when it is meant to be bound to an FSM variable but no name was given.
    public abstract class NamedVariable
    {
        public string Name { get; set; }
        public bool UseVariable { get; set; }
        public bool IsNone { get { return UseVariable && string.IsNullOrEmpty(Name); } }
    }

    public class FsmBool : NamedVariable
    {
        public bool Value { get; set; }
        public static implicit operator FsmBool(bool value) { return new FsmBool { Value = value }; }
    }

    public class FsmFloat : NamedVariable
    {
        public float Value { get; set; }
        public static implicit operator FsmFloat(float value) { return new FsmFloat { Value = value }; }
    }

    public class FsmInt : NamedVariable
    {
        public int Value { get; set; }
        public static implicit operator FsmInt(int value) { return new FsmInt { Value = value }; }
    }

    public class FsmString : NamedVariable
    {
        public string Value { get; set; } = "";
        public static implicit operator FsmString(string value) { return new FsmString { Value = value }; }
    }

    public class FsmGameObject : NamedVariable
    {
        public GameObject Value { get; set; }
        public static implicit operator FsmGameObject(GameObject value) { return new FsmGameObject { Value = value }; }
    }

    public class FsmVector2 : NamedVariable
    {
        public Vector2 Value { get; set; }
        public static implicit operator FsmVector2(Vector2 value) { return new FsmVector2 { Value = value }; }
    }

    public class FsmVector3 : NamedVariable
    {
        public Vector3 Value { get; set; }
        public static implicit operator FsmVector3(Vector3 value) { return new FsmVector3 { Value = value }; }
    }

    public class FsmColor : NamedVariable
    {
        public Color Value { get; set; }
        public static implicit operator FsmColor(Color value) { return new FsmColor { Value = value }; }
    }

    public class FsmMaterial : NamedVariable
    {
        public Material Value { get; set; }
        public static implicit operator FsmMaterial(Material value) { return new FsmMaterial { Value = value }; }
    }

    public enum OwnerDefaultOption
    {
        UseOwner,
        SpecifyGameObject
    }

    // Which object an action works on: the FSM's owner, or a given object.
    public class FsmOwnerDefault
    {
        public OwnerDefaultOption OwnerOption;
        public FsmGameObject GameObject = new FsmGameObject();
    }

    public class FsmEvent
    {
        public FsmEvent(string name) { Name = name; }

        public string Name { get; private set; }

        public static bool IsNullOrEmpty(FsmEvent fsmEvent)
        {
            return fsmEvent == null || string.IsNullOrEmpty(fsmEvent.Name);
        }
    }

    public class FsmVariables
    {
        /// <summary>
        /// This is a plain static that the host resets by assigning a new instance. In PlayMaker,
        /// the global variables come from the PlayMakerGlobals asset.
        /// </summary>
        public static FsmVariables GlobalVariables { get; internal set; } = new FsmVariables();

        readonly Dictionary<string, NamedVariable> variables = new Dictionary<string, NamedVariable>();

        public FsmString GetFsmString(string name) { return Get<FsmString>(name); }

        public FsmInt GetFsmInt(string name) { return Get<FsmInt>(name); }

        // The same instance for a name, made on first use.
        T Get<T>(string name) where T : NamedVariable, new()
        {
            NamedVariable variable;
            if (!variables.TryGetValue(name, out variable))
            {
                variable = new T { Name = name };
                variables[name] = variable;
            }
            return (T)variable;
        }
    }
}
