using System;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace Sage.Sim.BootstrapClient.Logic
{
    /// <summary>
    /// Class containing methods that consume Bootstrap server methods
    /// </summary>
    public static class Client
    {
        #region Fields

        // Flag that defines whether the client should authenticate the 
        // source location and check whether the updates are actually signed
        static readonly bool Authenticate;

        #endregion

        #region Static Constructor

        /// <summary>
        /// Static constructor for the Bootstrap client type
        /// </summary>
        static Client()
        {
            // Set only here, so every install and availability check verifies the signature.
            Authenticate = true;
        }
        #endregion

        #region Properties

        /// <summary>
        /// The location where the new installer is available, based on the information in the 
        /// Windows registry. This method tries to get it from
        /// the HKLM\SOFTWARE\Timberline\General\ServerSharedkey
        /// </summary>
        static string SourceLocation
        {
            get
            {
                string result = null;
                try
                {
                    // Opened read-only so that users without write rights to HKLM can still read
                    // the value. Each read of SourceLocation opens the registry again, so one
                    // caller may see different values if the setting changes between reads.
                    RegistryKey softwareKey = Registry.LocalMachine.OpenSubKey(
                        "SOFTWARE",
                        RegistryKeyPermissionCheck.ReadSubTree,
                        System.Security.AccessControl.RegistryRights.ExecuteKey);

                    if (softwareKey != null)
                    {
                        RegistryKey generalKey = softwareKey.OpenSubKey("Timberline\\General");

                        if (generalKey != null)
                        {
                            // A value stored as something other than a string makes this cast
                            // throw; the catch then returns null, the same as a missing value.
                            result = (string)generalKey.GetValue("ServerSharedkey");
                            generalKey.Close();
                        }
                        softwareKey.Close();
                    }
                }
                catch (Exception)
                {
                    // Swallow exceptions to make sure that this method does not crash while 
                    // trying to retrieve the registry information.  If we do not have rights 
                    // to access the registry we should be able to just move on.
                }
                return result;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Checks whether a new installer (the 20Sim.exe file) is available in the source location
        /// and, when authentication is enabled, whether it is signed with the same key as the
        /// current application.
        /// </summary>
        /// <param name="description">Variable that holds a textual description of 
        /// the result of the method</param>
        /// <returns>Returns true if a newer version was found.</returns>
        public static bool IsUpdateAvailable(out string description)
        {
            LogEvent(string.Concat(DateTime.Now, " - checking for update."));
            // Fail if not location was specified
            if (string.IsNullOrEmpty(SourceLocation))
            {
                description = "Missing Registry value - no location for updates.";
                return false;
            }
            bool result = false;
            // Check whether the source location exists
            if (Directory.Exists(SourceLocation))
            {
                // Check the presence of the installer in the source location
                if (Directory.GetFiles(SourceLocation, "20Sim.exe").Length > 0)
                {
                    // Check the signature on the 20Sim.exe
                    if (Authenticate)
                    {
                        result = IsAuthenticAssembly(
                            Path.Combine(SourceLocation, "20Sim.exe"));
                        description = result ?
                            "A valid signed Sim2 update is available." :
                            "A Sim2 update with an invalid signature is available - it has not been downloaded.";
                    }
                    else
                    {
                        result = true;
                        description = "The Sim2 update is available";
                    }
                }
                else
                {
                    description = "The Sim2 update is not available yet.";
                }
            }
            else
            {
                description = "Update directory location found in registry, but directory does not exist.";
            }
            return result;
        }

        /// <summary>
        /// Downloads the new installer from the source location to a local folder.
        /// Note that this method does not check whether the update is valid.
        /// </summary>
        /// <param name="description">Variable that holds a textual description of 
        /// the result of the method</param>
        /// <returns>True if the method succeeded, false if an error occurred</returns>
        public static bool DownloadUpdate(out string description)
        {
            // Fail if no location was specified
            if (string.IsNullOrEmpty(SourceLocation))
            {
                description = "Update download failed: update source not specified.";
                return false;
            }

            bool result = false;
            try
            {
                // Determine the local location to download the installer to: the root of the
                // local drive (c:\ on Windows, / on Linux)
                string driveRoot = Path.GetPathRoot(Path.GetTempPath());
                // For example, a temp path of C:\Temp\ gives the root C:\ and the folder
                // C:\STOSim.
                string downloadFolder = Path.Combine(driveRoot, "STOSim");
                if (!Directory.Exists(downloadFolder))
                {
                    Directory.CreateDirectory(downloadFolder);
                }
                // Get the update installer file from the source location and
                // copy it to the local folder.
                string remotePath = Path.Combine(SourceLocation, "20Sim.exe");
                string localPath = Path.Combine(downloadFolder, "20Sim.exe");
                // Delete this one first if it already exists
                if (File.Exists(localPath))
                {
                    // File.Copy without the overwrite flag throws when the target exists, so the
                    // old copy is removed first.
                    File.Delete(localPath);
                }
                File.Copy(remotePath, localPath);
                description = "Download succeeded.";
                result = true;
            }
            catch (Exception ex)
            {
                description = "Update download failed: " + ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Installs the downloaded installer from the local folder.
        /// When authentication is enabled, the installer is only run if its signature is valid.
        /// Log any errors that occur during installation.
        /// </summary>
        /// <param name="description">Variable that holds a textual description of 
        /// the result of the method</param>
        public static void Install(out string description)
        {
            // Must build the same path as DownloadUpdate, which puts the installer here.
            string downloadFolder = Path.Combine(Path.GetPathRoot(Path.GetTempPath()), "STOSim");
            string localPath = Path.Combine(downloadFolder, "20Sim.exe");
            if (File.Exists(localPath))
            {
                // Check the signature on the downloaded 20Sim.exe
                if (Authenticate && !IsAuthenticAssembly(localPath))
                {
                    description = "Install aborted - Sim2 update has invalid signature.";
                    return;
                }
                try
                {
                    // Start the local installer
                    Process setupProcess = new Process();
                    setupProcess.StartInfo.FileName = localPath;
                    // make sure that the working directory of the child process is the 
                    // directory where the downloaded installer resides
                    setupProcess.StartInfo.WorkingDirectory = Path.GetDirectoryName(localPath);

                    // Set before starting so that it holds after a normal run; the catch replaces
                    // it if Start fails. The installer's exit code is not checked, so this text
                    // stays whatever the installer did.
                    description = "Update installer started.";

                    setupProcess.Start();
                    // Blocks the caller until the installer exits.
                    setupProcess.WaitForExit();
                    setupProcess.Close();
                }
                catch (Exception ex)
                {
                    description = "Installation failed: " + ex.Message;
                    // LogError does not catch write failures, so an exception there leaves Install
                    // from inside this catch block.
                    LogError(description);
                }
            }
            else
            {
                description = "Installation failed: installer could not be found.";
            }
        }

        /// <summary>
        /// Event logging hook; currently does not write anything.
        /// </summary>
        /// <param name="logInfo"></param>
        static void LogEvent(string logInfo)
        {
        }

        /// <summary>
        /// Error logging functionality. Writes to the update source location.
        /// </summary>
        /// <param name="errorInfo"></param>
        static void LogError(string errorInfo)
        {
            string errorLocation;

            errorLocation = SourceLocation;

            // With no reachable source location the error is not written anywhere.
            if (!String.IsNullOrEmpty(errorLocation) && Directory.Exists(errorLocation))
            {
                // The machine name in the file name keeps the logs of several clients sharing one
                // source folder apart.
                string errorLogFileName = "InstallError_SageInstallManager[" + Environment.MachineName + "].txt";
                string filePath = Path.Combine(errorLocation, errorLogFileName);

                StreamWriter log = null;
                try
                {
                    if (!File.Exists(filePath))
                    {
                        log = File.CreateText(filePath);
                    }
                    else
                    {
                        log = File.AppendText(filePath);
                    }
                    log.WriteLine(DateTime.Now + " - " + errorInfo);
                }
               finally
                {
                    if (log != null)
                    {
                        log.Close();
                    }
                }
            }
        }

        /// <summary>
        /// The native function takes and returns one-byte BOOLEAN values, hence the U1 marshalling;
        /// the default four-byte marshalling would misread them.
        /// </summary>
        [DllImport("mscoree.dll", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool StrongNameSignatureVerificationEx(
            string wszFilePath,
            [MarshalAs(UnmanagedType.U1)] bool fForceVerification,
            [MarshalAs(UnmanagedType.U1)] ref bool pfWasVerified);

        /// <summary>
        /// Utility method to authenticate another assembly
        /// </summary>
        /// <param name="path">The path to the other assembly</param>
        /// <returns>Returns true if the other assembly has a valid strong name
        /// signature made with the public key of the current assembly</returns>
        static bool IsAuthenticAssembly(string path)
        {
            bool result = false;
            try
            {
                // Retrieve the public key from the downloaded assembly
                AssemblyName assemblyName = AssemblyName.GetAssemblyName(path);
                if (assemblyName != null)
                {
                    // Convert the encoded byte array in the public key to 
                    // an encoded base 64 string
                    byte[] remoteKey = assemblyName.GetPublicKey();
                    string remoteKeyBase64 = remoteKey != null ? Convert.ToBase64String(remoteKey) : null;

                    // Retrieve the public key of the current assembly
                    byte[] localKey = Assembly.GetEntryAssembly().GetName().GetPublicKey();
                    string localKeyBase64 = localKey != null ? Convert.ToBase64String(localKey) : null;

                    // Only return true if the keys are both found and they are identical
                    // and the strong name signature of the downloaded assembly is valid -
                    // that indicates that the same key was used to sign
                    // both assemblies
                    if (!string.IsNullOrEmpty(remoteKeyBase64) && !string.IsNullOrEmpty(localKeyBase64)
                        && remoteKeyBase64 == localKeyBase64)
                    {
                        bool wasVerified = false;
                        // Forcing verification checks the signature even where the machine is set
                        // to skip it, and the result counts only when the API also reports that
                        // verification actually ran.
                        result = StrongNameSignatureVerificationEx(path, true, ref wasVerified)
                            && wasVerified;
                    }
                }
            }
            catch (Exception)
            {
                // Just swallow all exceptions - the methods only check whether the
                // assemblies are matching and will return false in all error/exception cases.
            }
            return result;
        }
        #endregion
    }
}
