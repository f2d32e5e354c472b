// Stand-in for the document-management (DM) back end that 012 reaches: its servers (the document vault, the
// service host, the workflow persistence store) are not here. Whether they are available is the setting
// "\Availability" of the keyed value set "Server" at "Document Management" (the file
// Config/Document Management/Server.xml of the shared configuration): DocumentVault is Available, Unavailable or
// ImpersonationFailed, ServiceHost Available or Unavailable.
using System;
using Sage.Configuration;
using Sage.Messaging;
using Sage.UI.AppShell;

namespace Sage.STO.DMCommon
{
    public static class RemoteAvailabilityHelper
    {
        private const string Available = "Available";

        private static string Setting(string name)
        {
            return DataRegistry.OpenKeyedValueSet(DataScope.Computer, "Document Management", "Server").GetValue("\\Availability", name);
        }

        public static bool DocuVaultAvailable(ref bool isImpersonationError)
        {
            string state = Setting("DocumentVault");
            isImpersonationError = String.Equals(state, "ImpersonationFailed", StringComparison.OrdinalIgnoreCase);
            return String.Equals(state, Available, StringComparison.OrdinalIgnoreCase);
        }

        public static bool ServiceHostAvailable()
        {
            return String.Equals(Setting("ServiceHost"), Available, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// There is no workflow persistence store to wake; the ping reaches nothing.
        /// </summary>
        public static void WorkflowPersistencePing()
        {
        }
    }

    /// <summary>
    /// The DM back end's target for the shell's DM messages, loaded as an extension driver of the shell. TaskStart
    /// fails while the document vault or the service host is unavailable; TaskExit and RefreshSettings need no
    /// answer from the stand-in.
    /// </summary>
    public class DocumentManagementDriver : IAppDriver, IMessageTarget
    {
        private static readonly string[] MessageIds = { "DocumentManagement.TaskStart", "DocumentManagement.TaskExit", "DocumentManagement.RefreshSettings" };
        private IAppShell _appShell;

        public bool Initialize(IAppShell appShell)
        {
            _appShell = appShell;
            foreach (string messageId in MessageIds)
            {
                appShell.LocalMessageBoard.TargetCache.AddRunningTarget(messageId, this);
            }
            return true;
        }

        public bool CanClose()
        {
            return true;
        }

        public void Close()
        {
            foreach (string messageId in MessageIds)
            {
                _appShell.LocalMessageBoard.TargetCache.RemoveRunningTarget(messageId, this);
            }
        }

        public void ReceiveMessage(string xmlTypeDescriptor, object argument)
        {
            if (new MessageTypeDescriptorReader(xmlTypeDescriptor).MessageId == MessageIds[0])
            {
                bool isImpersonationError = false;
                if (!RemoteAvailabilityHelper.DocuVaultAvailable(ref isImpersonationError))
                {
                    throw new InvalidOperationException(isImpersonationError ? "The document vault could not impersonate the user." : "The document vault is not available.");
                }
                if (!RemoteAvailabilityHelper.ServiceHostAvailable())
                {
                    throw new InvalidOperationException("The document management service host is not available.");
                }
            }
        }
    }

    /// <summary>
    /// Work that a caller may run behind a progress display: WorkerDelegate is called with the Parameters of
    /// WorkerEventArgs.
    /// </summary>
    public class WorkerHandlerEventArgs : EventArgs
    {
        private readonly Delegate _workerDelegate;

        public WorkerHandlerEventArgs(Delegate workerDelegate)
        {
            _workerDelegate = workerDelegate;
        }

        public Delegate WorkerDelegate
        {
            get { return _workerDelegate; }
        }
    }

    public class WorkerEventArgs : WorkerHandlerEventArgs
    {
        private readonly object[] _parameters;

        public WorkerEventArgs(Delegate workerDelegate, object[] parameters) : base(workerDelegate)
        {
            _parameters = parameters;
        }

        public object[] Parameters
        {
            get { return _parameters; }
        }
    }
}
