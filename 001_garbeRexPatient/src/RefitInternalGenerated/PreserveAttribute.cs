/*
 * Declares a marker attribute that the Xamarin linker recognises by name, so types and members
 * carrying it are kept rather than stripped. Its two fields only pass settings on to the linker.
 */
namespace garbeRex.Patient.RefitInternalGenerated
{
    using System.Diagnostics.CodeAnalysis;

    using global::System;

    [ExcludeFromCodeCoverage]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Constructor | AttributeTargets.Delegate | AttributeTargets.Enum | AttributeTargets.Event | AttributeTargets.Field | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Struct)]
    sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;

        public bool Conditional;
    }
}
