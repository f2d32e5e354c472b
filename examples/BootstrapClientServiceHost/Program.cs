// Example host of 013's bootstrap client service. The Windows service manager is absent here, so this
// program does its part: it creates ClientService, calls OnStart and, when Enter is pressed, OnStop (both
// protected, so through reflection, as a host reaches them). It also hosts the progress listener, which
// belongs to another program: a SimMessage at ipc://localhost:9090/RemoteSimMessage, printing each message.
using System;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using Sage.Sim.BootstrapClient.Service;
using Sage.Sim.BootstrapClient.Shared;

namespace BootstrapClientServiceHost
{
    static class Program
    {
        static void Main()
        {
            ChannelServices.RegisterChannel(new IpcChannel("localhost:9090"), false);
            var listener = new SimMessage();
            listener.MessageChanged += (sender, e) => Console.WriteLine(listener.Message);
            RemotingServices.Marshal(listener, "RemoteSimMessage");

            var service = new ClientService();
            Call(service, "OnStart", new object[] { new string[0] });
            Console.WriteLine("{0} started: a check every {1} ms. Press Enter to stop it.", ClientService.ClientServiceName, service.TimerInterval);
            Console.ReadLine();
            Call(service, "OnStop");
            service.Dispose();
            Console.WriteLine("{0} stopped.", ClientService.ClientServiceName);
        }

        static void Call(ClientService service, string name, params object[] args)
        {
            typeof(ClientService).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(service, args);
        }
    }
}
