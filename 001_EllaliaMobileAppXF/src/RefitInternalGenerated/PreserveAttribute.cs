/*
 * Declares a marker attribute with two public flags, AllMembers and Conditional, and no logic of
 * its own.
 */
namespace Ellalia.Mobile.AppXF.RefitInternalGenerated
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// AllowMultiple false makes a second use on the same target a compile error.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Delegate | AttributeTargets.Class, AllowMultiple = false)]
    [ExcludeFromCodeCoverage]
    sealed class PreserveAttribute : System.Attribute
    {
        // Fields
        public bool AllMembers;
        public bool Conditional;
    }
}
