/*
 * Base class for concrete checks, which supply DoExecute. Execute clears the previous details and
 * exposes the argument provider only while DoExecute runs. The helper methods add named-value
 * details, which DetailItems later hands out as a copy. The default failure results and the
 * help-link handler can be overridden.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;

namespace Sage.Environment.Verification.ObjectModel
{
    /// <summary>
    /// Base class of system checks. It is a MarshalByRefObject, so the child process that runs a
    /// check can publish it to the parent.
    /// </summary>
    public abstract class SystemCheck : MarshalByRefObject, ISystemCheck
    {
        protected SystemCheck(string category, string title)
        {
            _category = category;
            _title = title;
        }

        public string Id
        {
            // The Id is the runtime type's full name, so every instance of the same class shares
            // one Id.
            get { return GetType().FullName; }
        }

        public string Category
        {
            get { return _category; }
        }

        public string Title
        {
            get { return _title; }
        }

        /// <summary>
        /// Runs the check. The details gathered by the previous run are dropped first.
        /// </summary>
        public ISystemCheckResult Execute(IArgumentProvider argumentProvider)
        {
            // Clearing first keeps details from an earlier run out of this result. The provider is
            // reset in finally, so ArgumentProvider is null between runs even when DoExecute
            // throws.
            _detailItems.Clear();
            _argumentProvider = argumentProvider;
            try
            {
                return DoExecute();
            }
            finally
            {
                _argumentProvider = null;
            }
        }

        public virtual ISystemCheckResult UnhandledExceptionResult
        {
            get
            {
                // A new result object is built on each read.
                return SystemCheckResult.CreateFailResult(this, "The check stopped with an unexpected error.",
                    new SystemCheckFailureInfo("Scan again; if the error stays, send the saved results to support."));
            }
        }

        public virtual ISystemCheckResult AbnormalTerminationResult
        {
            get
            {
                return SystemCheckResult.CreateFailResult(this, "The process running the check ended abnormally.",
                    new SystemCheckFailureInfo("Scan again; if the error stays, send the saved results to support."));
            }
        }

        /// <summary>
        /// Follows "ssv-check://showhelp/TARGET" links by opening TARGET.
        /// </summary>
        public virtual void HandleNavigationLink(Uri link, IWin32Window owner)
        {
            const string ShowHelpPrefix = "ssv-check://showhelp/";
            string target = link.OriginalString;
            if (target.StartsWith(ShowHelpPrefix, StringComparison.OrdinalIgnoreCase))
            {
                Process.Start(target.Substring(ShowHelpPrefix.Length));
            }
        }

        /// <summary>
        /// Returning null gives the remoting lease no expiry, so the proxy in the other process
        /// stays usable.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            // Unlimited lifetime while the check is published to the other process.
            return null;
        }

        protected abstract ISystemCheckResult DoExecute();

        /// <summary>
        /// The provider of the running Execute call.
        /// </summary>
        protected IArgumentProvider ArgumentProvider
        {
            get { return _argumentProvider; }
        }

        protected void AddDetailsNamedValueItem(string name, string value)
        {
            _detailItems.Add(new NamedValueDetailsItem(name, value));
        }

        protected void ReportAssemblyInfoDetails(Assembly assembly)
        {
            AssemblyName assemblyName = assembly.GetName();
            AddDetailsNamedValueItem("Assembly", assemblyName.Name);
            AddDetailsNamedValueItem("Assembly Full Name", assembly.FullName);
            AddDetailsNamedValueItem("Assembly Location", assembly.Location);
        }

        protected void ReportWin32VersionInfoDetails(string fileName)
        {
            // A file without version resources gives null version strings, which
            // NamedValueDetailsItem writes as empty values.
            FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(fileName);
            AddDetailsNamedValueItem("File Version", versionInfo.FileVersion);
            AddDetailsNamedValueItem("Product Version", versionInfo.ProductVersion);
        }

        internal ReadOnlyCollection<IDetailsItem> DetailItems
        {
            // Returns a copy, so a later Execute that clears the list does not change a collection
            // already handed out.
            get { return new List<IDetailsItem>(_detailItems).AsReadOnly(); }
        }

        private readonly string _category;
        private readonly string _title;
        private readonly List<IDetailsItem> _detailItems = new List<IDetailsItem>();
        private IArgumentProvider _argumentProvider;
    }
}
