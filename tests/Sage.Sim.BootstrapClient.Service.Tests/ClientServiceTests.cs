using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using Sage.Sim.BootstrapClient.Shared;
using Xunit;

namespace Sage.Sim.BootstrapClient.Service.Tests
{
    public class ClientServiceTests : IDisposable
    {
        internal const int Interval = 1500;
        static readonly string Output = AppDomain.CurrentDomain.BaseDirectory;
        static readonly string ProjectKey = Path.Combine(Output, "Sage.Sim.BootstrapClient.snk");
        static readonly string DownloadFolder = Path.Combine(Path.GetPathRoot(Path.GetTempPath()), "STOSim");
        readonly string work = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        readonly string updateFolder;
        readonly BlockingCollection<string> messages = new BlockingCollection<string>();
        readonly IpcChannel channel = new IpcChannel("localhost:9090");
        readonly SimMessage listener = new SimMessage();
        AppDomain serviceDomain;
        // When set, the service is stopped as each message reaches the listener, in the middle of its run.
        ServiceHost stopWhileSending;

        // Run in a domain, this Main makes this exe, signed with the service's key, the domain's entry
        // assembly, as the service is in its own process.
        static void Main()
        {
        }

        public ClientServiceTests()
        {
            updateFolder = Path.Combine(work, "updates");
            Directory.CreateDirectory(updateFolder);
            if (Directory.Exists(DownloadFolder))
                Directory.Delete(DownloadFolder, true);

            // The listener that another program hosts; it keeps each message's text without its time.
            ChannelServices.RegisterChannel(channel, false);
            listener.MessageChanged += (sender, e) =>
            {
                string message = listener.Message;
                messages.Add(message.Substring(message.IndexOf(" - ") + 3));
                if (stopWhileSending != null)
                    stopWhileSending.Stop();
            };
            RemotingServices.Marshal(listener, "RemoteSimMessage");
        }

        public void Dispose()
        {
            if (serviceDomain != null)
                AppDomain.Unload(serviceDomain);
            RemotingServices.Disconnect(listener);
            ChannelServices.UnregisterChannel(channel);
            Directory.Delete(work, true);
            if (Directory.Exists(DownloadFolder))
                Directory.Delete(DownloadFolder, true);
        }

        [Fact]
        public void SignedUpdateIsDownloadedAndStarted()
        {
            BuildUpdate(ProjectKey);

            Assert.Equal(new[] { "A valid signed Sim2 update is available.", "Download succeeded.", "Update installer started." },
                RunService(3));
            Assert.True(File.Exists(Path.Combine(DownloadFolder, "20Sim.exe")));
            Assert.True(File.Exists(Path.Combine(DownloadFolder, "installed.txt")));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void UpdateSignedWithAnotherKeyOrAlteredAfterSigningIsRefused(bool altered)
        {
            string otherKey = Path.Combine(work, "other.snk");
            using (var rsa = new RSACryptoServiceProvider(1024))
                File.WriteAllBytes(otherKey, rsa.ExportCspBlob(true));
            BuildUpdate(altered ? ProjectKey : otherKey);
            if (altered)
            {
                // One letter of the text that the update prints changes.
                string update = Path.Combine(updateFolder, "20Sim.exe");
                byte[] image = File.ReadAllBytes(update);
                Encoding bytes = Encoding.GetEncoding("iso-8859-1");
                image[bytes.GetString(image).IndexOf(bytes.GetString(Encoding.Unicode.GetBytes("installer ran")), StringComparison.Ordinal)] ^= 1;
                File.WriteAllBytes(update, image);
            }

            Assert.Equal(new[] { "A Sim2 update with an invalid signature is available - it has not been downloaded." },
                RunService(1));
            Assert.False(File.Exists(Path.Combine(DownloadFolder, "20Sim.exe")));
        }

        [Fact]
        public void StopDuringARunKeepsTheTimerStopped()
        {
            Assert.Equal(new[] { "The Sim2 update is not available yet." }, RunService(1, true));
        }

        // Builds 20Sim.cs into the update folder as 20Sim.exe, signed with the key file.
        void BuildUpdate(string keyFile)
        {
            string arguments = string.Format("-nologo -keyfile:\"{0}\" -out:\"{1}\" \"{2}\"",
                keyFile, Path.Combine(updateFolder, "20Sim.exe"), Path.Combine(Output, "20Sim.cs"));
            using (Process mcs = Process.Start(new ProcessStartInfo("mcs", arguments) { UseShellExecute = false }))
            {
                mcs.WaitForExit();
                Assert.Equal(0, mcs.ExitCode);
            }
        }

        // Runs the service in a domain of its own, with its own Mono registry, until it has sent count
        // messages, then stops it (or has it stopped during its first message) and checks that no further
        // step runs.
        string[] RunService(int count, bool stopDuringRun = false)
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(work, "registry"));
            // Not shadow-copied: Mono finds Client's native stand-in beside it, in the output folder.
            serviceDomain = AppDomain.CreateDomain("service", null, new AppDomainSetup { ApplicationBase = Output });
            serviceDomain.ExecuteAssembly(Path.Combine(Output, typeof(ClientServiceTests).Assembly.GetName().Name + ".exe"));
            var host = (ServiceHost)serviceDomain.CreateInstanceAndUnwrap(typeof(ServiceHost).Assembly.FullName, typeof(ServiceHost).FullName);

            if (stopDuringRun)
                stopWhileSending = host;
            host.Start(updateFolder);
            var received = new List<string>();
            while (received.Count < count && messages.TryTake(out string message, 30000))
                received.Add(message);
            // The run re-arms the timer after its last message.
            Thread.Sleep(500);
            if (!stopDuringRun)
                host.Stop();
            Thread.Sleep(2 * Interval + 500);
            Assert.Empty(messages);
            return received.ToArray();
        }
    }

    // The service manager's part, in the service's domain: the update folder in the registry, then
    // OnStart and OnStop, which are protected, through reflection.
    public class ServiceHost : MarshalByRefObject
    {
        readonly ClientService service = new ClientService { TimerInterval = ClientServiceTests.Interval };

        public void Start(string updateFolder)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Timberline\\General"))
                key.SetValue("ServerSharedkey", updateFolder);
            Call("OnStart", new object[] { new string[0] });
        }

        public void Stop()
        {
            Call("OnStop", null);
        }

        void Call(string name, object[] args)
        {
            typeof(ClientService).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(service, args);
        }
    }
}
