using System;
using System.Reflection;

namespace WF.SDK.Common
{
    /// <summary>
    /// Display text for an enum member: Name is what the MFP or the page shows or sends, and
    /// Description a longer text.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class DisplayNameAttribute : Attribute
    {
        public string Name { get; }
        public string Description { get; }

        public DisplayNameAttribute(string name) : this(name, null) { }

        public DisplayNameAttribute(string name, string description)
        {
            Name = name;
            Description = description;
        }

        internal static DisplayNameAttribute Get(Enum value)
        {
            if (value == null) return null;
            var field = value.GetType().GetField(value.ToString(), BindingFlags.Public | BindingFlags.Static);
            return field?.GetCustomAttribute<DisplayNameAttribute>();
        }
    }

    public static class DisplayNameExtensions
    {
        /// <summary>The member's DisplayName, or its name when it has none.</summary>
        public static string ToDisplayName(this Enum value)
        {
            if (value == null) return "";
            var attr = DisplayNameAttribute.Get(value);
            return string.IsNullOrEmpty(attr?.Name) ? value.ToString() : attr.Name;
        }

        /// <summary>The member's DisplayName description, or its display name when it has none.</summary>
        public static string ToDisplayDesc(this Enum value)
        {
            if (value == null) return "";
            var attr = DisplayNameAttribute.Get(value);
            return string.IsNullOrEmpty(attr?.Description) ? value.ToDisplayName() : attr.Description;
        }
    }

    public static class DisplayWrapper<T> where T : struct, Enum
    {
        /// <summary>
        /// The member whose DisplayName matches displayName (ignoring case), else default(T).
        /// </summary>
        public static T DisplayNameToEnumValue(string displayName, bool throwOnNotFound)
        {
            foreach (var field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var attr = field.GetCustomAttribute<DisplayNameAttribute>();
                if (attr != null && string.Equals(attr.Name, displayName, StringComparison.OrdinalIgnoreCase))
                {
                    return (T)field.GetValue(null);
                }
            }
            return default(T);
        }
    }
}
