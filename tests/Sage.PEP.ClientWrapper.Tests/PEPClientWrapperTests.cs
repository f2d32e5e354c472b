/*
 * End-to-end tests of the PEP client wrapper. Each test writes values under one machine registry
 * key, starts the wrapper's assembly under mono with /check switches, and then asserts on the
 * request bodies an in-process HttpListener received and on the registry values the wrapper wrote
 * back. The static constructor sets the environment before any process starts. The instance
 * constructor clears the key tree, starts the listener on a free loopback port, and stores the
 * listener's address and a fresh data folder in the registry. Receive records each body together
 * with whether the in-progress marker file existed when it arrived.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using Sage.PEP.ClientWrapper.Internal;
using Xunit;

namespace Sage.PEP.ClientWrapper.Tests
{
    /// <summary>
    /// Runs the client wrapper as its users do (mono, command-line switches) against a listener on 127.0.0.1.
    /// Mono's machine registry is pointed at a folder beside the tests, so the real settings stay untouched.
    /// </summary>
    public class PEPClientWrapperTests : IDisposable
    {
        /// <summary>
        /// Every setting the tests read or write lives under this one key. The constructor's Set
        /// calls create it, so Get can always open it.
        /// </summary>
        private const string Key = @"SOFTWARE\Timberline\General";
        private static readonly string Root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PEPTests");

        /// <summary>
        /// Each test instance gets a new GUID-named folder, so marker files are never shared
        /// between tests; Dispose deletes it.
        /// </summary>
        private readonly string dataDirectory = Path.Combine(Root, Guid.NewGuid().ToString("N"));
        private readonly HttpListener listener = new HttpListener();
        private readonly List<string> uploads = new List<string>();
        /// <summary>
        /// This list runs in parallel with uploads: entry i says whether the marker existed when
        /// upload i arrived.
        /// </summary>
        private readonly List<bool> markerDuringUpload = new List<bool>();

        /// <summary>
        /// These run once, before the first instance. Child mono processes started with
        /// UseShellExecute false inherit these variables.
        /// </summary>
        static PEPClientWrapperTests()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
            Environment.SetEnvironmentVariable("MONO_IOMAP", "all");
        }

        public PEPClientWrapperTests()
        {
            Directory.CreateDirectory(dataDirectory);
            // Passing false means no exception when the tree is absent, so every test starts with
            // no stored versions or flags.
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Timberline", false);
            // HttpListener prefixes must end with a slash.
            string address = string.Format("http://127.0.0.1:{0}/pep/", FreePort());
            listener.Prefixes.Add(address);
            listener.Start();
            // Only one request is awaited here; Receive re-arms the listener after each request.
            listener.BeginGetContext(Receive, null);
            // The marker that the tests check is kept in this folder, and uploads reach the
            // listener through this address.
            Set("LocalAppDataDirectory", dataDirectory);
            Set("PEPUploadAddress", address);
        }

        public void Dispose()
        {
            // Closing the listener completes the pending BeginGetContext, and Receive catches the
            // exception that follows.
            listener.Close();
            Directory.Delete(dataDirectory, true);
        }

        private string Marker => Path.Combine(dataDirectory, "PEPInProgress.txt");

        [Fact]
        public void ChangedVersionIsUploadedOnceAndRecordedAsReported()
        {
            Set("AccountingVersion", "20.2");
            Set("PEPAccountingVersion", "20.1");

            // The stored 20.2 differs from the reported 20.1, so one upload is expected. After it,
            // 20.2 is recorded and the second run finds nothing new to send.
            Run("/check:Accounting");

            Assert.Single(uploads);
            Assert.Contains("<Product>Accounting</Product>", uploads[0]);
            Assert.Contains("<Version>20.2</Version>", uploads[0]);
            Assert.Contains("<ApplicationId>" + Get("PEPApplicationId") + "</ApplicationId>", uploads[0]);
            // The marker existed while the request was in flight and is gone once the run ends.
            Assert.True(markerDuringUpload[0]);
            Assert.False(File.Exists(Marker));
            Assert.Equal("20.2", Get("PEPAccountingVersion"));

            Run("/check:Accounting");

            Assert.Single(uploads);
        }

        [Theory]
        [InlineData("PEPCustomerOptOut")]
        [InlineData("PEPRegistryDisable")]
        [InlineData("PEPGloballyDisabled")]
        [InlineData("PEPStopped")]
        public void OptOutAndDisableSettingsPreventTheUpload(string setting)
        {
            Set("EstimatingVersion", "20.2");
            // Each flag is stored as the integer 1, which becomes a DWORD. With any one of them
            // set, nothing is uploaded and no version is recorded.
            Set(setting, 1);

            Run("/check:Estimating");

            Assert.Empty(uploads);
            Assert.Equal("", Get("PEPEstimatingVersion"));
        }

        [Fact]
        public void WithBothSwitchesAccountingDataIsCollected()
        {
            Set("AccountingVersion", "20.2");
            Set("EstimatingVersion", "7.1");

            // Estimating is listed first on the command line, yet only Accounting is uploaded and
            // Estimating stays unrecorded.
            Run("/check:Estimating", "/check:Accounting");

            Assert.Contains("<Product>Accounting</Product>", Assert.Single(uploads));
            Assert.Equal("", Get("PEPEstimatingVersion"));
        }

        [Fact]
        public void FailedUploadLeavesTheVersionUnreported()
        {
            Set("AccountingVersion", "20.2");
            // The upload address points at a port where no listener was started, so the upload
            // cannot reach the tests.
            Set("PEPUploadAddress", string.Format("http://127.0.0.1:{0}/pep/", FreePort()));

            Run("/check:Accounting");

            Assert.Equal("", Get("PEPAccountingVersion"));
            Assert.False(Settings().CompareSTOVersions());
        }

        [Fact]
        public void FormShowsTheProductDataAndWritesTheOptOut()
        {
            Set("EstimatingVersion", "7.1");
            // The first pass expects the box unchecked, checks it and accepts. The second pass
            // then expects it checked, showing the stored opt-out true, and clears it.
            foreach (bool optOut in new[] { true, false })
            {
                using (PEPUIForm form = new PEPUIForm("Estimating"))
                {
                    form.Show();
                    ListView data = form.Controls.OfType<ListView>().Single();
                    Assert.Contains(data.Items.Cast<ListViewItem>(), item => item.SubItems[1].Text == "7.1");
                    CheckBox optOutCheckBox = form.Controls.OfType<CheckBox>().Single();
                    Assert.Equal(!optOut, optOutCheckBox.Checked);
                    optOutCheckBox.Checked = optOut;
                    ((Button)form.AcceptButton).PerformClick();
                }
                // The value is read back from the registry by a fresh engine after the form is
                // disposed.
                Assert.Equal(optOut, Settings().GetCustomerOptOut());
            }
        }

        /// <summary>
        /// A new engine is created on each call, so the values come straight from the registry.
        /// </summary>
        private static PEPEngine Settings()
        {
            PEPEngine engine = new PEPEngine();
            engine.GetPEPSettings();
            return engine;
        }

        private void Run(params string[] arguments)
        {
            // The wrapper's own assembly is run as the program, so its entry point is exercised
            // rather than PEPEngine directly.
            string program = typeof(PEPEngine).Assembly.Location;
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + program + "\" " + string.Join(" ", arguments)) { UseShellExecute = false };
            using (Process process = Process.Start(start))
            {
                // A one-minute limit makes a hang fail the test instead of blocking the run; the
                // exit code is not checked.
                Assert.True(process.WaitForExit(60000));
            }
        }

        private void Receive(IAsyncResult result)
        {
            try
            {
                HttpListenerContext context = listener.EndGetContext(result);
                using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    // The marker is recorded before the body so that index i in both lists refers
                    // to the same request.
                    markerDuringUpload.Add(File.Exists(Marker));
                    uploads.Add(reader.ReadToEnd());
                }
                // Closing the response answers the wrapper with the default 200 status.
                context.Response.Close();
                listener.BeginGetContext(Receive, null);
            }
            catch (ObjectDisposedException)
            {
            }
            catch (HttpListenerException)
            {
            }
        }

        /// <summary>
        /// Port 0 lets the system choose an unused loopback port, which is read and then released
        /// so the HttpListener can bind it.
        /// </summary>
        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// A value keeps its CLR type: a string is stored as a string and an int as a DWORD.
        /// </summary>
        private static void Set(string name, object value)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Key))
            {
                key.SetValue(name, value);
            }
        }

        private static string Get(string name)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Key))
            {
                // A missing value reads as the empty string, which the tests treat as "not
                // recorded".
                return key.GetValue(name, "").ToString();
            }
        }
    }
}
