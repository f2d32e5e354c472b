using System;

namespace Sage.Environment.Verification.ObjectModel
{
    /// <summary>
    /// The context a scan runs in (the "/context:" switch); a check's condition names the contexts it runs in.
    /// </summary>
    [Flags]
    public enum ExecutionContext
    {
        None = 0,
        Initialize = 0x1,
        Activate = 0x2,
        OnDemand = 0x4,
        // The groups below are combinations, so that each single context keeps its own name in ToString
        // (the registry settings are named by it).
        /// <summary>The contexts in which the product is set up on the machine: initialization and activation.</summary>
        System = Initialize | Activate,
        /// <summary>The contexts of a user: activation and on-demand scans.</summary>
        AnyUser = Activate | OnDemand
    }

    public enum SystemCheckResultCode
    {
        PassedCheck,
        SoftErrorEncountered,
        FailedCheck
    }

    public enum ProblemFixerStatus
    {
        Fixed,
        RebootRequired,
        AbnormalTermination
    }

    public enum ElevationRequirement
    {
        NoElevationRequired,
        RequiresElevation
    }

    public enum AutoFixBehavior
    {
        UserInitiated,
        AutoFix
    }
}
