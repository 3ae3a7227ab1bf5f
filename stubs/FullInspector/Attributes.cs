// Stand-in for FullInspector: its inspector attributes, kept as plain markers (not the maker's code).
using System;

namespace FullInspector
{
    public enum CommentType { None, Info, Warning }

    /// <summary>
    /// The constructors store nothing, so unlike FullInspector's attributes, which keep their
    /// arguments (an order, a category, a comment) for its inspector to read, these carry no value
    /// that code can read back.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class InspectorOrderAttribute : Attribute { public InspectorOrderAttribute(double order) { } }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class InspectorCategoryAttribute : Attribute { public InspectorCategoryAttribute(string category) { } }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class InspectorTooltipAttribute : Attribute { public InspectorTooltipAttribute(string tooltip) { } }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class InspectorShowIfAttribute : Attribute { public InspectorShowIfAttribute(string conditionalMemberName) { } }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class InspectorMarginAttribute : Attribute { public InspectorMarginAttribute(int margin) { } }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class InspectorCommentAttribute : Attribute
    {
        public InspectorCommentAttribute(string comment) { }
        public InspectorCommentAttribute(CommentType type, string comment) { }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class InspectorHeaderAttribute : Attribute { public InspectorHeaderAttribute(string header) { } }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class InspectorNameAttribute : Attribute { public InspectorNameAttribute(string displayName) { } }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class InspectorDividerAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class InspectorHidePrimaryAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class ShowInInspectorAttribute : Attribute { }
}
