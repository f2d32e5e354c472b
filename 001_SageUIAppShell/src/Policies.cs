using System;

namespace Sage.UI.AppShell
{
    /// <summary>
    /// A policy of a catalog folder: while its value is false, the folder's tasks do not run.
    /// </summary>
    public interface ITaskFolderPolicy
    {
        bool ValueForFolder { get; }
    }

    /// <summary>
    /// Base of the policies that catalog folders name. A policy whose value may change calls
    /// ApplyTaskPolicy, and the catalog applies it again to its folder's tasks.
    /// </summary>
    public abstract class BasicPolicy
    {
        private IAppShell _appshell;

        public event EventHandler PolicyApplied;

        protected BasicPolicy()
        {
        }

        public IAppShell AppShell
        {
            get { return _appshell; }
        }

        public virtual void DoInitialize(IAppShell appshell)
        {
            _appshell = appshell;
        }

        /// <summary>
        /// For a policy node with content; xmlInfo is the node's inner XML.
        /// </summary>
        public virtual void DoInitializeFromXml(IAppShell appshell, string xmlInfo)
        {
            _appshell = appshell;
        }

        protected abstract bool PolicyValue();

        /// <summary>
        /// Text that tells the user why the policy holds its value.
        /// </summary>
        public virtual string GetPolicyDescription(bool turnOn)
        {
            return String.Empty;
        }

        protected void ApplyTaskPolicy()
        {
            if (PolicyApplied != null)
            {
                PolicyApplied(this, EventArgs.Empty);
            }
        }
    }
}
