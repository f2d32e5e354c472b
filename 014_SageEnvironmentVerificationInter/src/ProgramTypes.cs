using System;
using System.Runtime.Serialization;
using Microsoft.Win32;
using Sage.Environment.Verification.ObjectModel;

namespace Sage.Environment.Verification.Internal
{
    /// <summary>
    /// Where the check assemblies are looked for ("/probingmode:").
    /// </summary>
    internal enum ProbingMode
    {
        /// <summary>Every DLL in the program's folder.</summary>
        CurrentDirectoryOnly,
        /// <summary>The assemblies that the configuration library lists.</summary>
        Configured
    }

    /// <summary>
    /// The process exit codes.
    /// </summary>
    internal enum ExitCode
    {
        ScanCompletedWithNoFailures = 0,
        ScanCompletedWithFailures = 1,
        ScanIncomplete = 2,
        UnexpectedError = 3
    }

    /// <summary>
    /// The verifier's settings in the current user's registry: one value per execution context.
    /// </summary>
    internal static class SVRegistry
    {
        public const string RegistryKey = @"Software\Sage\SystemVerifier";

        public static void PutSSVSettings(ExecutionContext executionContext, string value)
        {
            using (Microsoft.Win32.RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryKey))
            {
                key.SetValue(executionContext.ToString(), value);
            }
        }
    }

    /// <summary>
    /// Thrown when the child process that runs a check or fix does not signal that it is ready.
    /// </summary>
    [Serializable]
    internal sealed class FailedToStartRemoteHostException : Exception
    {
        public FailedToStartRemoteHostException()
            : base("The process that runs the check or fix did not signal that it was ready.")
        {
        }

        private FailedToStartRemoteHostException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
