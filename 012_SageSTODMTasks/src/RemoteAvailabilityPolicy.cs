/*
 * Policy that reports whether remote document-management services can be used and keeps a matching
 * description for the shell. Each evaluation checks, in order, the installed DMCommon version,
 * DocuVault, and the service host, stopping at the first failure. On success it may also ping
 * workflow persistence. The result is cached in static state shared by all instances, and a change
 * from unavailable to available posts a refresh-settings message.
 */
using System;
using System.Diagnostics;
using Sage.UI.AppShell;
using Sage.Messaging;
using Microsoft.Win32;
using Sage.Configuration;
using Sage.STO.DMCommon;

namespace Sage.STO.DMTasks
{
	public class RemoteAvailabilityPolicy : DMBasePolicy
	{
              //static as different tasks, hence different policies need to share this value
		private enum RemoteState {None, Availalable, UnAvailable};
		/// <summary>
		/// Starts as None, so the first successful check after load does not post a refresh; only a
		/// later recovery from UnAvailable does.
		/// </summary>
		private static RemoteState _remoteState;
		private string _description;

		public RemoteAvailabilityPolicy() : base() {}

		// ----------------------------------------------------------
		// PolicyValue()
		protected override bool PolicyValue() {
         // Each step overwrites the description, so it always matches the step that decided the
         // result.
         _description = STO.DMTasks.Resources.DMTasks.msgRemotingUp;
			bool ok = IsDMCommonMinVersion(); 
			if(!ok) {
            _description = STO.DMTasks.Resources.DMTasks.msgDM_NeedsUpgrading;
			}
			else {
				bool isImpersonationError = false;
				// The helper reports through the ref flag whether the failure was an impersonation
				// error, which selects the message.
				ok = RemoteAvailabilityHelper.DocuVaultAvailable(ref isImpersonationError);
				if(!ok) {
               if(!isImpersonationError) {
                  _description = STO.DMTasks.Resources.DMTasks.msgDvDown;
               }
               else {
                  _description = STO.DMTasks.Resources.DMTasks.msgDVImpersonationFailed;
               }
				}
				else {
					ok = RemoteAvailabilityHelper.ServiceHostAvailable();
					if(false == ok) {
                  _description = STO.DMTasks.Resources.DMTasks.msgServiceHostDown;
					}
               else {
                  // A missing key or value throws inside the try, leaving "false" in place, so the
                  // ping runs. Only the exact string "false" allows it; "False" or "true" skips
                  // it.
                  string PreventPing = "false";
                  RegistryKey reg = Registry.LocalMachine;
                  reg = reg.OpenSubKey("Software\\Timberline\\General");
                  try {
                     PreventPing = reg.GetValue("PreventWorkflowPersistencePing").ToString();
                  } catch {};
                  if (reg != null) {
                     reg.Close();
                  }
                  if (PreventPing.Equals("false")) {
                     Trace.WriteLine("pinging workflow persistence");
                     try {
                        // A failing ping is only traced and does not change the policy result.
                        RemoteAvailabilityHelper.WorkflowPersistencePing();
                     } catch (Exception e) {
                        Trace.WriteLine(string.Format("WorkflowPersistencePing failed with exception: {0}", e.Message));
                     }
                  }
               }
            }
      }

				// The cache is updated on every path, so each evaluation can detect a recovery.
				CachePolicyValue(ok);
			return ok;
		}

      private static bool IsDMCommonMinVersion() {
         bool ok = false;
         try {
            FileVersionInfo info = System.Diagnostics.FileVersionInfo.GetVersionInfo(Paths.ResolveUrl("tsPath://Shared/Sage.STO.DMCommon.dll")); 
            // Requires version 9.7.26 or later: 9.7.26, 9.8.0 and 10.0.0 pass, 9.7.25 fails. A
            // missing file or any exception counts as too old.
            if (info.FileMajorPart > 9 || (info.FileMajorPart==9 && (info.FileMinorPart > 7 || (info.FileMajorPart==9 && info.FileMinorPart==7 && info.FileBuildPart >= 26)))) {
               ok = true;
            }
         } catch (Exception) {}
         return ok;
      }

		// ----------------------------------------------------------
		// CachePolicyValue()
		private void CachePolicyValue(bool newValue){
			/////////////////////////////////
			//This code must ensure that the DM Office Add-ins receive a change settings message
			//to wake up and start working.  Unfortuneatly the add-ins do not listen to any event handling
			//so we poll the server here (currently in the outer our measured by user in time and
			//send the message when the state changes from unavailable to availabe
			if(newValue && _remoteState == RemoteState.UnAvailable) {
				FireRefreshSettingsMessage();
			}

			// A false result stores UnAvailable, arming the refresh for the next success.
			_remoteState = (newValue) ? RemoteState.Availalable : RemoteState.UnAvailable; 
		}

		// ----------------------------------------------------------
		// FireRefreshSettingsMessage()
		private void FireRefreshSettingsMessage() {
			if(AppShell != null) {
				IMessageTypeDescriptor typeDescriptor = new MessageTypeDescriptor("DocumentManagement.RefreshSettings");
				// The message is posted rather than sent, so the policy check does not wait on its
				// listeners.
				AppShell.LocalMessageBoard.PostMessage(typeDescriptor.Xml, null, null);
			}
		}

      public override string GetPolicyDescription(bool turnOn) {
         // Returns the description from the latest PolicyValue run; it is null until the first
         // evaluation.
         return _description;
      }
	}
}
