using System;
using System.Security.Permissions;

namespace Sage.Configuration
{
    /// <summary>
    /// Specifies to the common language runtime (CLR) that the application domain should enroll with
    /// the unmanaged host when it is initialized.
    /// </summary>
    public sealed class AppDomainManager : System.AppDomainManager
    {
        /// <summary>
        /// This method will be called immediately after the AppDomainManager
        /// is constructed during AppDomain setup.
        /// </summary>
        /// <param name="appDomainInfo">The setup information for the application domain or null.</param>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.Infrastructure)]
        public override void InitializeNewDomain(AppDomainSetup appDomainInfo)
        {
            // GetEnvironmentVariable returns null when the variable is not defined, so the check
            // below treats an unset variable and one set to an empty string the same way.
            string filePath = Environment.GetEnvironmentVariable("LIBRARY_MANIFEST_PARENT_FOLDER");
            if (!string.IsNullOrEmpty(filePath))
            {
            }

            // Enroll with the unmanaged host
            InitializationFlags = AppDomainManagerInitializationOptions.RegisterWithHost;
        }
    }
}
