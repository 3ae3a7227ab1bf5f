// Stand-in for FullInspector: its inspector attributes, kept as plain markers (not the maker's code).
using System;

namespace FullInspector
{
    public enum CommentType { None, Info, Warning }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class InspectorOrderAttribute : Attribute
    {
        public double Order;
        public InspectorOrderAttribute(double order) { Order = order; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class InspectorCategoryAttribute : Attribute
    {
        public string Category;
        public InspectorCategoryAttribute(string category) { Category = category; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class InspectorTooltipAttribute : Attribute
    {
        public string Tooltip;
        public InspectorTooltipAttribute(string tooltip) { Tooltip = tooltip; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class InspectorShowIfAttribute : Attribute
    {
        public string ConditionalMemberName;
        public InspectorShowIfAttribute(string conditionalMemberName) { ConditionalMemberName = conditionalMemberName; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class InspectorMarginAttribute : Attribute
    {
        public int Margin;
        public InspectorMarginAttribute(int margin) { Margin = margin; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class InspectorCommentAttribute : Attribute
    {
        public CommentType Type;
        public string Comment;
        public InspectorCommentAttribute(string comment) : this(CommentType.Info, comment) { }
        public InspectorCommentAttribute(CommentType type, string comment) { Type = type; Comment = comment; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class InspectorHeaderAttribute : Attribute
    {
        public string Header;
        public InspectorHeaderAttribute(string header) { Header = header; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class InspectorNameAttribute : Attribute
    {
        public string DisplayName;
        public InspectorNameAttribute(string displayName) { DisplayName = displayName; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class InspectorDividerAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class InspectorHidePrimaryAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class ShowInInspectorAttribute : Attribute { }
}
