/*
 * Two flag enums whose Default members combine other members.
 */
using System;

namespace PeldeRen.Client.Annotations {
    [Flags]
    public enum ImplicitUseTargetFlags {
        Default = Itself,
        Itself = 1,
        Members = 2,
        WithMembers = Itself | Members
    }

    [Flags]
    public enum ImplicitUseKindFlags {
        /// <summary>
        /// Default evaluates to 7, leaving out InstantiatedNoFixedConstructorSignature (8).
        /// </summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
        Access = 1,
        Assign = 2,
        InstantiatedWithFixedConstructorSignature = 4,
        InstantiatedNoFixedConstructorSignature = 8
    }
}
