/*
 * Serves as the entry point of the client service executable, which installs, uninstalls or runs
 * itself depending on the command line. Main first asks GetServiceStatus which flags apply to the
 * service name, then a leading "/install" or "/uninstall" argument leads to Install or Uninstall,
 * each wrapping ClientServiceInstaller in a TransactedInstaller. Any other argument list runs the
 * service through ServiceBase.Run. Install reports failure as a string and a -1 exit code, while
 * Uninstall lets exceptions escape.
 */
using System;
using System.Configuration.Install;
using System.Diagnostics;
using System.Reflection;
using System.ServiceProcess;

namespace Sage.Sim.BootstrapClient.Service
{
    static class Program
    {
        /// <summary>
        /// Bit flags that GetServiceStatus combines, so 3 means installed and running, and 0 means
        /// no service of that name was found.
        /// </summary>
        [Flags]
        internal enum ClientServiceStatus
        {
            Unknown = 0,
            Installed = 1 << 0,
            Running = 1 << 1
        }

        /// <summary>
        /// Returns 0 unless installation was attempted and failed, which returns -1. An install
        /// request when the service already exists, or an uninstall request when it does not, does
        /// nothing and still returns 0.
        /// </summary>
        static int Main(string[] args)
        {
            int exitCode = 0;

            if( args != null )
            {
                // Check for install/uninstall commands
                string serviceName = ClientService.ClientServiceName;
                ClientServiceStatus serviceStatus = GetServiceStatus( serviceName );
                if( IsInstallCommand( args ) )
                {
                    if( (serviceStatus & ClientServiceStatus.Installed) == 0 )
                    {
                        // Not installed; install the service.
                        string result;
                        if( Install( out result ) )
                        {
                            Debug.WriteLine( result );
                        }
                        else
                        {
                            Debug.WriteLine( result );
                            exitCode = -1;
                        }
                    }
                }
                else if( IsUninstallCommand( args ) )
                {
                    if( (serviceStatus & ClientServiceStatus.Installed) != 0 )
                    {
                        // Service is installed, so uninstall it.
                        Uninstall();
                    }
                }
                else 
                {
                    // Installed but not running
                    if( (serviceStatus & ClientServiceStatus.Installed) != 0 && (serviceStatus & ClientServiceStatus.Running) == 0 )
                        RunService();
                }
            }
            else 
            {
                // We are being run by the scm.
                RunService();
            }

            return exitCode;
        }

        internal static void RunService()
        {
            ServiceBase[] servicesToRun;

            servicesToRun = new ServiceBase[]
            {
                    new ClientService()
            };
            // Blocks until the service control manager stops the service.
            ServiceBase.Run(servicesToRun);
        }

        /// <summary>
        /// Starts the named service and waits up to two seconds for it to report Running. A start
        /// error or a timeout from WaitForStatus is caught, returns false and puts the exception
        /// message in result.
        /// </summary>
        internal static bool StartService( string serviceName, out string result )
        {
            bool serviceStarted = false;
            ServiceController controller = new ServiceController( serviceName );
            try
            {
                TimeSpan serviceStartTimeout = TimeSpan.FromMilliseconds( 2000 );
                controller.Start();
                controller.WaitForStatus( ServiceControllerStatus.Running, serviceStartTimeout );
                result = "Success";
                serviceStarted = true;
            }
            catch( Exception e )
            {
                result = "Failed to start Sim1.5 ClientService: " + e.Message;
            }

            return serviceStarted;
        }

        internal static bool IsInstallCommand( string[] commandLineArgs )
        {
            // Only the first argument is checked, and it is lowercased first, so "/INSTALL"
            // matches but "install" without the slash does not.
            return commandLineArgs != null && commandLineArgs.Length > 0 && commandLineArgs[0].ToLower().Equals( "/install" );
        }

        internal static bool IsUninstallCommand( string[] commandLineArgs )
        {
            return commandLineArgs != null && commandLineArgs.Length > 0 && commandLineArgs[0].ToLower().Equals( "/uninstall" );
        }

        internal static bool Install( out string result )
        {
            bool installSuccess = false;
            TransactedInstaller transactedInstaller = new TransactedInstaller();

            //Installer for Service
            var installer = new ClientServiceInstaller();
            transactedInstaller.Installers.Add( installer );
            // Passing this executable's location as the assembly path makes the registered service
            // point back at this same program.
            string[] args = new string[] { string.Format( "/assemblypath={0}", Assembly.GetExecutingAssembly().Location ) };
            try
            {
                InstallContext context = new InstallContext( null, args );
                transactedInstaller.Context = context;
                // A fresh empty hashtable serves as the saved state for the install. The
                // transacted installer rolls back if any contained installer fails, and the
                // exception then lands in the catch below.
                transactedInstaller.Install( new System.Collections.Hashtable() );
                result = "Success";
                installSuccess = true;
            }
            catch( Exception e )
            {
                result = "Failed to install Sim Client Service: " + e.Message;
            }

            return installSuccess;
        }

        internal static void Uninstall()
        {
            TransactedInstaller transactedInstaller = new TransactedInstaller();

            //Installer for Service
            var installer = new ClientServiceInstaller();
            transactedInstaller.Installers.Add( installer );
            string[] args = new string[] { string.Format( "/assemblypath={0}", Assembly.GetExecutingAssembly().Location ) };
            InstallContext context = new InstallContext( null, args );
            transactedInstaller.Context = context;
            // Nothing here catches errors, so a failed uninstall throws out of Main instead of
            // setting the exit code.
            transactedInstaller.Uninstall( null );
        }

        internal static ClientServiceStatus GetServiceStatus( string serviceName )
        {
            ClientServiceStatus status = ClientServiceStatus.Unknown;
            ServiceController[] services = ServiceController.GetServices();

            foreach( ServiceController serviceControl in services )
            {
                // The comparison is exact and case-sensitive, and Running is only ever added
                // together with Installed.
                if( serviceControl.ServiceName == serviceName )
                {
                    status |= ClientServiceStatus.Installed;
                    if( serviceControl.Status == ServiceControllerStatus.Running )
                        status |= ClientServiceStatus.Running;
                }
            }


            return status;
        }
    }
}
