namespace Sage.STO.DMTasks {
   using Sage.Diagnostics;
   using Sage.UI.AppShell;

   /// <summary>
   /// The document-management settings of a shell, as its DM policies hold them.
   /// </summary>
   public class DMSettings {
      public DMSettings(IAppShell appshell) {
         ArgumentValidator.ValidateNonNullReference(appshell, "appshell", "DMSettings");
      }
   }
}
