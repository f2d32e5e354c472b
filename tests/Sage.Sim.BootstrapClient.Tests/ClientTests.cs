/*
 * Checks how Client.IsUpdateAvailable describes each missing piece of the update source, which is
 * set through the ServerSharedkey value in Mono's machine registry. The static constructor points
 * MONO_REGISTRY_PATH at a folder beside the tests before any test touches the registry. The
 * Registry collection attribute keeps these tests from running alongside others in that
 * collection.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Sage.Sim.BootstrapClient.Logic;
using Xunit;

namespace Sage.Sim.BootstrapClient.Tests
{
    [Collection("Registry")]
    public class ClientTests
    {
        static ClientTests()
        {
            // Mono's machine registry in a folder beside the tests, so the real settings stay untouched.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "registry"));
        }

        private static void SetSource(string folder)
        {
            // CreateSubKey opens the key or creates it, and DeleteValue with false does nothing
            // when the value is already absent.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Timberline\\General"))
            {
                if (folder == null)
                    key.DeleteValue("ServerSharedkey", false);
                else
                    key.SetValue("ServerSharedkey", folder);
            }
        }

        [Fact]
        public void UpdateIsNotAvailableWithoutValueFolderOrInstaller()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string description;
            try
            {
                // Three states in turn: no value, a value naming a folder that does not exist, and
                // an existing empty folder with no installer in it.
                SetSource(null);
                Assert.False(Client.IsUpdateAvailable(out description));
                Assert.Equal("Missing Registry value - no location for updates.", description);

                SetSource(folder);
                Assert.False(Client.IsUpdateAvailable(out description));
                Assert.Equal("Update directory location found in registry, but directory does not exist.", description);

                Directory.CreateDirectory(folder);
                Assert.False(Client.IsUpdateAvailable(out description));
                Assert.Equal("The Sim2 update is not available yet.", description);
            }
            finally
            {
                // The finally block removes the value and the folder even when an assertion fails,
                // so later tests start with no source.
                SetSource(null);
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
        }
    }
}
