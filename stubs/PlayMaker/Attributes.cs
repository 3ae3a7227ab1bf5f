// Stand-in for PlayMaker: the action attributes and enums, plain (not the maker's code).
using System;

namespace HutongGames.PlayMaker
{
    public enum ActionCategory
    {
        Input
    }

    public enum UIHint
    {
        Variable,
        Animation
    }

    public enum MouseButton
    {
        Left = 0
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActionCategoryAttribute : Attribute
    {
        public ActionCategoryAttribute(string category) { }
        public ActionCategoryAttribute(ActionCategory category) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RequiredFieldAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class UIHintAttribute : Attribute
    {
        public UIHintAttribute(UIHint hint) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ActionSectionAttribute : Attribute
    {
        public ActionSectionAttribute(string section) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HasFloatSliderAttribute : Attribute
    {
        public HasFloatSliderAttribute(float minValue, float maxValue) { }
    }
}

// Kept in the actions' namespace: there it wins over UnityEngine's (field-only) Tooltip, and a script that
// imports both HutongGames.PlayMaker and UnityEngine (HScrollProxyWidget) still gets UnityEngine's unambiguously.
namespace HutongGames.PlayMaker.Actions
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string text) { }
    }
}
