namespace Sage.STO.DMTasks {
   using System.Windows.Forms;
   using Sage.Messaging;
   using Sage.STO.DMBusiness;
   using Sage.STO.DMPresentation;
   using Sage.STO.DMSecurityManager;

   /// <summary>
	/// Class wrapper around DmSettingsPolicyWizards for display in a content window
	/// </summary>
	internal class DmSecurityMigrationWizardContentWindow : FormContentWindow {
		private DocumentManager _dm;

		public DmSecurityMigrationWizardContentWindow() {}

		protected override bool PrepareClose() {
			// The close and hide decisions are the wizard's. ContentWindow creates the wizard
			// first if it does not exist yet.
			return (ContentWindow as DmSecurityMigrationWizard).CanClose();
      }

		protected override void DoCleanUpOnClose(bool closeContentWindow) {

			IMessageTypeDescriptor typeDescriptor = new MessageTypeDescriptor("DocumentManagement.RefreshSettings");
			// Sent before base cleanup, which disposes the document manager, so settings listeners
			// refresh with it as the wizard closes.
			AppShell.LocalMessageBoard.SendMessage(typeDescriptor.Xml, _dm);

			base.DoCleanUpOnClose(closeContentWindow);
		}

      protected override bool PrepareHide() {
         return (ContentWindow as DmSecurityMigrationWizard).CanHide();
      }

		protected override Form CreateContentWindow() {
			_dm = CreateDocumentManager();
			DmSecurityMigrationWizard wizard = new DmSecurityMigrationWizard(_dm);

			// Borderless so that the wizard sits inside the shell's content area.
			wizard.FormBorderStyle = FormBorderStyle.None;
			return wizard;
		}
	}
}
