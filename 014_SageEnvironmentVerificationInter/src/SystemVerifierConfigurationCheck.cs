using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

using Sage.Environment.Verification.ObjectModel;


namespace Sage.Environment.Verification.Internal
{
	/// <summary>
	/// Queries the configuration of the current instance of DalsaLio.
	/// </summary>
	[ExecutionContextCondition(ExecutionContext.System | ExecutionContext.AnyUser)]
	internal sealed class SystemVerifierConfigurationCheck : SystemCheck
	{
		#region Construction

		/// <summary>
		/// Initializes a new instance of the SystemVerifierConfigurationCheck class.
		/// </summary>
		public SystemVerifierConfigurationCheck() :
			base(Strings.SystemVerifierConfigurationCheckCategory,
				Strings.SystemVerifierConfigurationCheckTitle)
		{
		}

		#endregion
			
		#region Overrides

		/// <summary>
		/// Executes the check.
		/// </summary>
		/// <returns>
		/// An object that describes the results of the check.
		/// </returns>
		protected override ISystemCheckResult DoExecute()
		{
			// Add details about the core configuration of the current instance of DalsaLio.

			AddDetailsNamedValueItem("Application Assembly Version", Assembly.GetEntryAssembly().GetName().Version.ToString());
			// This is the Win32 file version of the entry assembly's file. It is read separately
			// because it can differ from the assembly version above.
			AddDetailsNamedValueItem("Application File Version", FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).FileVersion);
			AddDetailsNamedValueItem("Probing Mode", Program.ProbingMode.ToString());
			AddDetailsNamedValueItem("Elevate", Program.Elevate.ToString());
			AddDetailsNamedValueItem("Execution Context", Program.ExecutionContext.ToString());
			AddDetailsNamedValueItem("Is Administrator", Program.IsAdmin.ToString());
			AddDetailsNamedValueItem("Show Gui On Failure", Program.ShowGuiOnFailure.ToString());
			AddDetailsNamedValueItem("Silent", Program.Silent.ToString());

			// Add details about application assemblies loaded in the current application domain.

			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				// Only assemblies signed with the same public key token as the entry assembly are
				// listed, so framework and third-party assemblies are left out.
				if (ShouldReportAssembly(assembly))
				{
					ReportAssemblyInfoDetails(assembly);
					// Win32 version details need a file on disk. An assembly with no file at its
					// location gets only its assembly details.
					if (File.Exists(assembly.Location))
					{
						ReportWin32VersionInfoDetails(assembly.Location);
					}
				}
			}
				
			return SystemCheckResult.CreatePassResult(this,
				"The query of the System Verifier configuration completed successfully.");
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Indicates whether the specified assembly should be reported by the current check.
		/// </summary>
		/// <remarks>
		/// An assembly is reported when its public key token matches that of the entry assembly.
		/// </remarks>
		private static bool ShouldReportAssembly(Assembly assembly)
		{
			// With ==, byte arrays compare by reference, so each token is turned into Base64 text
			// and the text is compared.
			return Convert.ToBase64String(assembly.GetName().GetPublicKeyToken())
				== Convert.ToBase64String(Assembly.GetEntryAssembly().GetName().GetPublicKeyToken());
		}

		#endregion
	}
}
