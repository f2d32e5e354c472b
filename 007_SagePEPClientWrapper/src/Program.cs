/*
 * Runs one pass of a data collection and upload process, or shows a form, depending on
 * command-line switches. With /showForm it opens a form for the accounting or estimating check.
 * Otherwise the engine loads settings, compares versions, checks four opt-out and disable flags,
 * then collects and uploads data for one check. A marker file in a registry-named app-data folder
 * is written before the work and deleted afterwards, even when the work throws.
 */
using System;
using System.Windows.Forms;
using Sage.PEP.ClientWrapper.Internal;

using Microsoft.Win32;//for Registry
using System.IO;

namespace Sage.PEP.ClientWrapper
{
    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static int Main(string[] arguments)
        {
            return DoMain(arguments);
        }

        /// <summary>
        /// Returns 0 on every path, so the exit code does not show whether collection or upload
        /// succeeded.
        /// </summary>
        static int DoMain(string[] arguments)
        {
            try
            {
                // The marker is written before any form or engine work starts; if the registry key
                // is absent, no marker is written.
                SetInProgressFlag(true);
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                // With /showForm but neither check switch, no form runs and the program just
                // clears the marker. If both check switches are given, only the accounting form
                // opens.
                if (ShowForm) 
                {
                    if (CheckAccounting) 
                    {
                        Application.Run(new PEPUIForm(Strings.AccountingCheck));
                    }
                    else if (CheckEstimating) 
                    {
                        Application.Run(new PEPUIForm(Strings.EstimatingCheck));
                    }
                }
                else 
                {
                    PEPEngine engine = new PEPEngine();
                    engine.GetPEPSettings();
                    bool accountingStatus = engine.CompareSTOVersions();
                    bool estimatingStatus = engine.CompareEstVersions();

                    // Each of the opt-out, registry-disable, global-disable and stopped flags must
                    // be false; any single true value skips both collection and upload.
                    if (engine.GetCustomerOptOut() == false && engine.GetPEPRegistryDisable() == false && engine.GetPEPGloballyDisabled() == false && engine.GetPEPStopped()==false) 
                    {

                        // Because && binds tighter than ||, this means (accounting switch and its
                        // comparison false) or (estimating switch and its comparison false). For
                        // example, /check:Estimating with a false estimating comparison leads to
                        // estimating data being collected.
                        if (CheckAccounting && accountingStatus == false || CheckEstimating && estimatingStatus == false)
                        {
                            // Collecting data
                            engine.SetApplicationId(engine.GetApplicationId());

                            // When both switches are given and both versions are new, accounting wins
                            // and estimating data is not collected in this run.
                            if (CheckAccounting && accountingStatus == false)
                            {
                                engine.CollectPEPData(Strings.AccountingCheck);
                            }
                            else
                            {
                                engine.CollectPEPData(Strings.EstimatingCheck);
                            }

                            // Upload 
                            engine.UploadPEPData();
                        }
                    }
                }

                // This line is reached only when nothing above has thrown.
                SetInProgressFlag(false);
            }
            catch
            {
                // A failed run removes the marker file too.
                try
                {
                    SetInProgressFlag(false);
                }
                catch
                {
                }
            }

            return 0;
        } //DoMain

        private static void SetInProgressFlag(bool isInProgress) 
        {
            string strFilePath;
            RegistryKey Key;

            Key = Registry.LocalMachine.OpenSubKey(Strings.TimberlineSubKey);

            if (Key !=null)
            {
                string strPEPProgressTxt = "\\PEPInProgress.txt";
                // A missing value yields the empty default, so the path equals the bare file name.
                // The code then falls back to the workstation directory, and after that to the
                // app-data directory.
                strFilePath = Key.GetValue(Strings.LocalAppDataDirectory, "").ToString() + strPEPProgressTxt;

                if (strFilePath == strPEPProgressTxt)
                {
                    strFilePath = Key.GetValue(Strings.WorkstationAppDataDirectory, "").ToString() + strPEPProgressTxt;
                }
                if (strFilePath == strPEPProgressTxt)
                {
                    strFilePath = Key.GetValue(Strings.AppDataDirectory, "").ToString() + strPEPProgressTxt;
                }

                if (isInProgress) 
                {
                    // An existing marker file is overwritten rather than appended to.
                    StreamWriter streamWriter = new StreamWriter(strFilePath);
                    streamWriter.WriteLine("PEP in progress...");
                    streamWriter.Close();
                }
                else
                {
                    File.Delete(strFilePath);
                }
                Key.Close();

            }
        }

        internal static bool ShowForm {
			get {
				// Switches are read from Environment.GetCommandLineArgs, not from Main's
				// arguments. Each must match a whole argument, ignoring case, and can appear in
				// any position.
				int position = Array.FindIndex(Environment.GetCommandLineArgs(), delegate(string argument) {
					return argument.Equals("/showForm", StringComparison.InvariantCultureIgnoreCase);
				});
				return (position != -1);
			}
		}

        internal static bool CheckAccounting {
			get {
				int position = Array.FindIndex(Environment.GetCommandLineArgs(), delegate(string argument) {
					return argument.Equals("/check:Accounting", StringComparison.InvariantCultureIgnoreCase);
				});
				return (position != -1);
			}
		}

        internal static bool CheckEstimating {
			get {
				int position = Array.FindIndex(Environment.GetCommandLineArgs(), delegate(string argument) {
					return argument.Equals("/check:Estimating", StringComparison.InvariantCultureIgnoreCase);
				});
				return (position != -1);
			}
		}
    }
}
