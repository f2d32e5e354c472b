/*
 * Base for content windows that host a WinForms Form inside the app shell. The Form is created
 * lazily on first read of ContentWindow, which also counts it in a static tally shared by all
 * instances. Cleanup runs either through Close or through the Form's Closed event. It unregisters
 * the task, sends a TaskExit message, and disposes the Form and any document manager. A single
 * separator and What's This button are shared on the shell toolbar; they are added on activation
 * and removed on deactivation only once no form remains. The instance also receives the
 * help-button and shell-closing messages.
 */
using System;
using System.Windows.Forms;
using Sage.Messaging;
using Sage.UI.AppShell;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Drawing;
using Sage.Diagnostics;
using Sage.STO.DMBusiness;
using Sage.STO.DMCommon;
using Sage.STO.DMPresentation;
using Sage.STO.DMSecurityManager;
using System.Globalization;
using Sage.UI.WindowsAPI;
using Sage.STO.DMPresentation.Utils;
using Process = System.Diagnostics.Process;

namespace Sage.STO.DMTasks
{
	/// <summary>
	/// Base class for content window classes.
	/// </summary>
	internal abstract class FormContentWindow : IContentWindow,
      IContentWindowContainerEvents, IMessageTarget
	{
		#region IContentWindow Implementation ////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Subclasses build their Form here. The ContentWindow getter calls it once for each lazily
		/// created window.
		/// </summary>
		protected abstract Form CreateContentWindow();
		/// <summary>
		/// Static, so every instance shares it: it holds the ids of the one separator and help
		/// button appended to the shell toolbar. A non-empty list means the buttons are present.
		/// </summary>
		private static System.Collections.Specialized.StringCollection _toolBarButtonIdList = new StringCollection();
		private const String _whatsThisHelpMsgId = "DM_WHATS_THIS_HELP";
		private const String _appShellClosingMsgId = "APPSHELL_CLOSING";
		/// <summary>
		/// Set when the APPSHELL_CLOSING message arrives and consumed by CanClose.
		/// </summary>
		private bool _appshellClosing = false;

		public FormContentWindow() { }

		protected Form RawContentWindow { 
			get { 
				return _contentWindow; 
			} 
		}

      public virtual void OnLoad() { }

      public virtual void OnUnload() { }

		public virtual void OnActivate() { 
			AddToolBarButtons();
		}

		public virtual void OnDeactivate() { 
			RemoveToolBarButtons();
		}

		// ----------------------------------------------------------
		// ContentWindow()
		// 
      // Note: this cannot be an auto property as it requires extra logic
      public System.Windows.Forms.Form ContentWindow {
         get {
            // Creation flushes the security cache and raises the shared window count.
            // DoCleanUpOnClose lowers the count again, and RemoveToolBarButtons only strips the
            // toolbar at zero.
            if (_contentWindow == null) {
               SageSecurityCache.Flush();
               _dmContentWindowCount++;
               _contentWindow = CreateContentWindow();
               // Hooks the Form's Closed event, so a user-initiated close runs the same cleanup as
               // Close.
               _contentWindow.Closed+=new EventHandler(FormClosedHandler);
               if (_contentWindow is INeedAppShell) {
                  (_contentWindow as INeedAppShell).AppShell = AppShell;
               }
            }
            return _contentWindow; 
         }
      }

		/// <summary>
		/// Lets subclasses test for a Form without the ContentWindow getter creating one.
		/// </summary>
		protected bool IsContentWindowInitialized { 
         get { 
				return _contentWindow != null; 
			} 
		}

		// ----------------------------------------------------------
		// Task
      private ITask Task { get; set; }

		// ----------------------------------------------------------
		// ID()
		private string _id = System.Guid.NewGuid().ToString();

		/// <summary>
		/// A fresh GUID per instance. It keys this window in the shell's ContentWindows and owns
		/// its toolbar items.
		/// </summary>
		public string ID { 
			get { 
				return _id; 
			} 
		}

		// ----------------------------------------------------------
		// WindowName()
		private string _name = string.Empty;

		public string WindowName { 
			set { 
				_name = value; 
			} 
			get { 
				return _name; 
			} 
		}

		// ----------------------------------------------------------
		// AppShell()
		public IAppShell AppShell { 
			get { 
				return _appshell; 
			} 
		}

		// ----------------------------------------------------------
		// Initialize()
		public void Initialize(IAppShell appshell) {
			ArgumentValidator.ValidateNonNullReference(appshell, "appshell", "FormContentWindow.Initialize");
			_appshell = appshell;
			// Registering for the shell-closing message lets ReceiveMessage record shutdown before
			// CanClose is asked.
			_appshell.LocalMessageBoard.TargetCache.AddRunningTarget(_appShellClosingMsgId, this);
		}

		// ----------------------------------------------------------
		// InitializeWithArguments()
		public void InitializeWithArguments(IAppShell appshell, string arguments) {
			ArgumentValidator.ValidateNonNullReference(appshell, "appshell", "FormContentWindow.InitializeWithArguments");
			_appshell = appshell;

			_appshell.LocalMessageBoard.TargetCache.AddRunningTarget(_appShellClosingMsgId, this);
		}

		// ----------------------------------------------------------
		// GetIcon()
		public int GetIcon() {
			return _icon;
		}
		
		// ----------------------------------------------------------
		// GetName()
		public string GetName() {
			return _name;
		}
		
		// ----------------------------------------------------------
		// GetWindow()
		public int GetWindow() {
			int handle = 0;
			// Returns 0 while the window is not registered with the shell, so no Form is created
			// just to read a handle.
			if (AppShell.ContentWindows.Contains(this.ID)) {
            handle = (int)ContentWindow.Handle;
			}

			return handle;
		}

		// ----------------------------------------------------------
		// GetDocumentName()
		public string GetDocumentName() {
			return _name;
		}

		// ----------------------------------------------------------
		// Show()
		// Note: Use only with modeless windows
		public void Show() {
			// The task is resolved on the first Show: the shell returns a task reference for this
			// window id, and the referenced task is kept for unregistration and the exit message.
			if (Task == null) {
				ITask task = _appshell.ContentWindows.TaskForWindow(this.ID);
				Task = ((ITaskReference)(task)).ReferencedTask;
			}
			ContentWindow.Visible = true;
			ContentWindow.Focus();
			ContentWindow.Select();
		}

		// ----------------------------------------------------------
		// Hide()
		public void Hide() {
			// No action, since there is no need to hide modeless windows
		}

		// ----------------------------------------------------------
		// CanClose()
		public bool CanClose() {
			// Allow close to proceed without prompting if it is triggered by shutdown of the appshell and release the appshell closing flag
			if(AppShellClosing) {
				_appshellClosing=false;
				return true;
			}
			// Outside shutdown, the subclass decides; for example, the security migration window
			// asks its wizard's CanClose.
			return PrepareClose();
		}

		// ----------------------------------------------------------
		// CanHide()
		public bool CanHide() {
			return PrepareHide();
		}

		// ----------------------------------------------------------
		// PrepareClose()
		protected virtual bool PrepareClose() {
			return true;
		}

		// ----------------------------------------------------------
		// PrepareHide()
		protected virtual bool PrepareHide() {
			return true;
		}

		// ----------------------------------------------------------
		// Close()
		// Note: Use only with modeless windows
		public void Close() {
			// Passing true also closes the Form. The Closed handler is detached first, so
			// FormClosedHandler does not start a second cleanup.
			DoCleanUpOnClose(true);
		}

		// ----------------------------------------------------------
		// DoCleanUpOnClose()
		protected virtual void DoCleanUpOnClose(bool closeContentWindow) {
			// Once the field is cleared, a repeated call finds it null and does nothing, whichever
			// path triggered it.
			if(_contentWindow != null) {
				_dmContentWindowCount--;
				// The task leaves the active task registry before TaskExit is sent, pairing
				// DMTask's Register and TaskStart.
				UnregisterTask();
				SendTaskExitMessage();
				// Reading ContentWindow here does not create a new Form, because the field is
				// still set. Removing a new delegate instance works because delegate equality
				// compares target and method.
				ContentWindow.Closed -= new EventHandler(FormClosedHandler);
				// From FormClosedHandler the Form is already closing, so only Dispose is needed.
				if(closeContentWindow) {
					_contentWindow.Close();
				}
				_contentWindow.Dispose();
				_contentWindow = null;
				// Only a window that called CreateDocumentManager holds one to dispose.
				if(_documentManager != null) {
					_documentManager.Dispose();
				}
			}
		}

		// ----------------------------------------------------------
		// AppShellClosing()
		protected bool AppShellClosing {
			get {
				return _appshellClosing;
			}
		}

		// ----------------------------------------------------------
		// UnregisterTask()
		private void UnregisterTask() {
			// This runs only when the shell exposes an active task registry. It uses the same
			// current-process id that DMTask registered with.
			if(_appshell is IActiveTaskRegistryProvider) {
				(_appshell as IActiveTaskRegistryProvider).ActiveTaskRegistry.Unregister(Task, Process.GetCurrentProcess().Id);
			}
		}

		// ----------------------------------------------------------
		// SendTaskExitMessage()
		private void SendTaskExitMessage() {
			IMessageTypeDescriptor typeDescriptor = new MessageTypeDescriptor("DocumentManagement.TaskExit");
			// The task id is concatenated into the XML, mirroring the TaskStart message that
			// DMTask sends.
			typeDescriptor.ExtendedXml = "<Task Id='" + Task.ID + "'/>";
			_appshell.LocalMessageBoard.SendMessage(typeDescriptor.Xml, null);
		}
		#endregion

		#region Provate Members ////////////////////////////////////////////////////////////////////
		private Form _contentWindow = null;
      private IAppShell _appshell = null;
		private DocumentManager _documentManager;
		private int _icon = -1;
		/// <summary>
		/// The number of live Forms across all instances of every subclass.
		/// </summary>
		private static int _dmContentWindowCount;
		// ----------------------------------------------------------
		// FormClosedHandler()
		private void FormClosedHandler(object sender, EventArgs args) {
			// The Form was closed directly, so the window is first dropped from the shell's
			// ContentWindows and cleanup runs without closing it again.
			AppShell.ContentWindows.Remove(ID);
			DoCleanUpOnClose(false);
		}

		// ----------------------------------------------------------
		// InternalGetGlobalDataProp()
		private string InternalGetGlobalDataProp(string prop) {
			string value = string.Empty;
			// The key is the shell's ID followed by the property name; for a shell ID "A" and
			// "UserID" the key is "AUserID". A missing key yields an empty string, and a
			// non-string value yields null.
			string key = _appshell.ID + prop;
			if(_appshell.GlobalDataStore.Contains(key)) {
				value = _appshell.GlobalDataStore.GetData(key) as string;
			}

			return value;
		}

		// ----------------------------------------------------------
		// OnConnectionCacheUpdate()
		private void OnConnectionCacheUpdate(object sender, WorkerHandlerEventArgs args) {
			try {
				// Runs the worker delegate with its parameters behind a progress dialog. A
				// WaitProgressException is reported in an ownerless message box instead of
				// propagating.
				WaitProgress.ShowDialog(args.WorkerDelegate, (object[])((WorkerEventArgs)args).Parameters, Resources.DMTasks.msgEstablishingDataConnections);
			}
			catch(WaitProgressException ex) {
				CommonUIFunctions.DMMessageBox((Control)null, ex.Message, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}

		#endregion

		#region Protected Members ////////////////////////////////////////////////////////////////////
		// ----------------------------------------------------------
		// CreateDocumentManager()
		protected DocumentManager CreateDocumentManager() {
			string dataFolder = InternalGetGlobalDataProp("DataFolder");
			string userId = InternalGetGlobalDataProp("UserID");
			string password = InternalGetGlobalDataProp("Password");

			// The handler is attached only while Make runs, so connection-cache updates during
			// creation show progress. The finally detaches it even if Make throws.
			DocumentManager.ConnectionCacheUpdate += new EventHandler<WorkerHandlerEventArgs>(OnConnectionCacheUpdate);
			try {
				// The document manager is kept in the field so DoCleanUpOnClose can dispose it.
				_documentManager = DocumentManager.Make(dataFolder, userId, password);
			}
			finally {
				DocumentManager.ConnectionCacheUpdate -= new EventHandler<WorkerHandlerEventArgs>(OnConnectionCacheUpdate);
			}

			return _documentManager;
		}

		// ----------------------------------------------------------
		// AddToolBarButtons()
		protected void AddToolBarButtons() {
			// The active window takes the help message, so it never goes to a closed window.
			AppShell.LocalMessageBoard.TargetCache.AddRunningTarget(_whatsThisHelpMsgId, this);
			// Buttons are added only when the shared list is empty, so several windows share one
			// set, while each activation still registers itself as the help target.
			if(_toolBarButtonIdList.Count == 0) {
				IToolBar toolBar = AppShell.ToolBar;

				IToolBarItemFactory itemFactory = (IToolBarItemFactory)toolBar;

				IToolBarItem separator = itemFactory.CreateSeparator(this.ID);
				toolBar.Append(separator);
				_toolBarButtonIdList.Add(separator.ID);

				// The button sends the DM_WHATS_THIS_HELP message, which reaches whichever window
				// is the current running target.
				IToolBarButton whatsThisButton = itemFactory.CreateButton(WhatsThisHelpIconIndex,
					Resources.DMTasks.btnWhatsThis, _whatsThisHelpMsgId, this.ID, System.Guid.NewGuid().ToString());
				toolBar.Append(whatsThisButton);

				_toolBarButtonIdList.Add(whatsThisButton.ID);
			}
		}

		protected void RemoveToolBarButtons() {
			// The window stops being the help target as soon as it deactivates.
			AppShell.LocalMessageBoard.TargetCache.RemoveRunningTarget(_whatsThisHelpMsgId, this);
			if((_toolBarButtonIdList.Count > 0) && (_dmContentWindowCount == 0)) {  // only remove after all formWindows closed and there is nothing that can use them.

				Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "!!!!!!Form content window count={0}", _dmContentWindowCount));
				IToolBar toolBar = AppShell.ToolBar;
				// With two windows open the count is 2, so deactivating either leaves the buttons;
				// they go only when no Form remains.
				foreach(string toolBarItemId in _toolBarButtonIdList) {
					toolBar.Remove(toolBarItemId);
				}

				_toolBarButtonIdList.Clear();
			}
		}
		#endregion

		#region Whats This Help Implementation ////////////////////////////////////////////////////////////////////
		private int WhatsThisHelpIconIndex {
			get {
				// The icon is loaded from the embedded resource and added to the image list under
				// the message id once; later reads reuse that index.
				if(AppShell.ImageManager.Contains(_whatsThisHelpMsgId)) {
					return AppShell.ImageManager.IndexOfIcon(_whatsThisHelpMsgId);
				}
				else {
					using(Icon icon = new Icon(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Sage.STO.DMTasks.Res.WhatsThis.ico"))) {
						return AppShell.ImageManager.AddIconToImageList(_whatsThisHelpMsgId, icon.Handle);
					}
				}
			}
		}

		public void ReceiveMessage(string xmlTypeDescriptor, object argument) {
			IMessageTypeDescriptorReader typeDescriptorReader = new MessageTypeDescriptorReader(xmlTypeDescriptor);
			// The help message posts SC_CONTEXTHELP to the Form, putting it into context-help
			// mode; the closing message only sets the flag that CanClose reads.
			if(typeDescriptorReader.MessageId == _whatsThisHelpMsgId) {
				Win32Window win32Window = new Win32Window(ContentWindow.Handle);
				win32Window.PostMessage((uint)WinMessages.WM_SYSCOMMAND, (int)Sage.UI.WindowsAPI.SysCommands.SC_CONTEXTHELP, 0);
			}
			else if(typeDescriptorReader.MessageId == _appShellClosingMsgId) {
				_appshellClosing = true;
			}
		}
		#endregion
    }
}
