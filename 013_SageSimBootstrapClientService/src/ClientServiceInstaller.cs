/*
 * Describes how the client service is registered with the service control manager, for use by the
 * transacted installer in Program or by installation tools that find it through RunInstaller: it
 * runs as LocalSystem, starts automatically, and takes its name and description from
 * ClientService.
 */
using System.ComponentModel;
using System.ServiceProcess;

namespace Sage.Sim.BootstrapClient.Service
{
    [RunInstaller(true)]
    public class ClientServiceInstaller : System.Configuration.Install.Installer
    {

        private readonly ServiceProcessInstaller _serviceProcessInstaller;
        private readonly ServiceInstaller _serviceInstaller;

        public ClientServiceInstaller()
        {
            _serviceProcessInstaller = new ServiceProcessInstaller
            {
                Account = ServiceAccount.LocalSystem
            };
            _serviceInstaller = new ServiceInstaller
            {
                StartType = ServiceStartMode.Automatic,
                ServiceName = ClientService.ClientServiceName,
                DisplayName = "Sage Installation Manager Service",
                Description = ClientService.ClientServiceDescription
            };

            // The process installer and the service installer are both added so that a single
            // Install or Uninstall call on this object handles the account and the service entry
            // together.
            this.Installers.Add(_serviceProcessInstaller);
            this.Installers.Add(_serviceInstaller);
        }


    }
}
