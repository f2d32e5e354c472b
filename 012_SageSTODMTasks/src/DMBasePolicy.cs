/*
 * Base for DM task policies. Both initialization paths build a DMSettings from the shell and then
 * subscribe to the settings-changed message, so any later settings change re-applies the task
 * policy. IsPolicyValid and ValueForFolder both call the subclass's PolicyValue on every read.
 */
namespace Sage.STO.DMTasks {
   using Sage.UI.AppShell;
   using Sage.Messaging;

   public abstract class DMBasePolicy : BasicPolicy, ITaskFolderPolicy {

      DMSettings _settings;

      protected DMBasePolicy() : base() {}

      protected DMSettings Settings {
         get {
            return _settings;
         }
      }

      public override void DoInitialize(IAppShell appshell) {
         base.DoInitialize (appshell);
         _settings = new DMSettings(appshell);

         RegisterMessageHandlers ();
      }

      public bool IsPolicyValid { 
         get {
            return PolicyValue();
         }
      }

      public override void DoInitializeFromXml(IAppShell appshell, string xmlInfo) {
         base.DoInitializeFromXml (appshell, xmlInfo);
         _settings = new DMSettings(appshell);

         RegisterMessageHandlers ();
      }

      void RegisterMessageHandlers () {
         // The handler is bound by its name string, so renaming OnDMConfigChanged also means
         // changing this string.
         LocalMessageDispatcher.RegisterMessageTargetDelegate("DocumentManagement.SettingsChanged", this, "OnDMConfigChanged");
      }

      void OnDMConfigChanged(string xmlTypeDescriptor, object argument) {
         ApplyTaskPolicy();
      }

      public bool ValueForFolder { 
         get {
            return PolicyValue();
         }
      }
   }
}
