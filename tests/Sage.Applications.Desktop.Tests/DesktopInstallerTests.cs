/*
 * Checks two desktop installer steps against a registry and configuration folder redirected into
 * the test output. The static constructor points Mono's registry at a folder under InstallerTests
 * before any test in the class runs. Each test instance gets a fresh configuration parent folder
 * named by a new GUID. The first test registers two paths and the proxy's COM class, uninstalls,
 * and checks which entries are gone. The second test routes a named method through the
 * isolated-domain helper and reads back the console line it wrote.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using Microsoft.Win32;
using Sage.Configuration;
using Sage.LinkedSourceCodeFiles;
using Sage.UI.AppShell;
using Xunit;

namespace Sage.Applications.Desktop.Tests
{
    /// <summary>
    /// The desktop's installer steps. Mono's registry and the configuration parent folder are
    /// pointed at folders beside the tests, which the isolated installer domain sees as well.
    /// </summary>
    public class DesktopInstallerTests
    {
        private static readonly string Root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "InstallerTests");

        /// <summary>
        /// Runs once, before any test in the class, so every registry access in these tests goes to
        /// the same redirected folder.
        /// </summary>
        static DesktopInstallerTests()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
        }

        public DesktopInstallerTests()
        {
            // xUnit builds a new instance for each test, so each test gets its own empty
            // configuration folder.
            string folder = Path.Combine(Root, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("LIBRARY_MANIFEST_PARENT_FOLDER", folder);
        }

        [Fact]
        public void UninstallRemovesTheVersionedDesktopRegistrationAndTheProxyRegistration()
        {
            // The versioned name and the folder name both point at the same path, so the test can
            // show that uninstall drops only the versioned one.
            PathRegistrar.RegisterPath("Common Desktop 2.0.0", "/opt/desktop");
            PathRegistrar.RegisterPath("CommonDesktopFolder", "/opt/desktop");
            AppShellInstanceProxy.RegisterFunction(typeof(AppShellInstanceProxy));
            string classKey = @"CLSID\" + typeof(AppShellInstanceProxy).GUID.ToString("B");
            // Confirms the COM registration exists before the uninstall, so the null checks
            // afterwards show that the uninstall removed it.
            Assert.Equal("Sage.UI.AppShell.AppShellInstanceProxy", Registry.ClassesRoot.OpenSubKey(classKey + @"\ProgId").GetValue(""));

            // As Mono's installutil leaves it: no install context.
            new DesktopInstaller().Uninstall(new Hashtable());

            // The versioned desktop registration is gone, while CommonDesktopFolder keeps its
            // path.
            Assert.Null(PathRegistrar.GetRegisteredPath("Common Desktop 2.0.0"));
            Assert.Equal("/opt/desktop", PathRegistrar.GetRegisteredPath("CommonDesktopFolder"));
            // Both the CLSID key and the top-level key named after the ProgId must be removed.
            Assert.Null(Registry.ClassesRoot.OpenSubKey(classKey));
            Assert.Null(Registry.ClassesRoot.OpenSubKey("Sage.UI.AppShell.AppShellInstanceProxy"));
        }

        [Fact]
        public void HelperCallsTheNamedMethodInAnotherDomainWithTheInstallerParametersThenTheCallback()
        {
            TextWriter console = Console.Out;
            StringWriter log = new StringWriter();
            Console.SetOut(log);
            try
            {
                // The target parameter is what RecordingStep.Record later reads as
                // parameters["target"].
                InstallContext context = new InstallContext(null, new string[] { "LogtoConsole=true", "target=/opt/desktop" });
                Hashtable state = new Hashtable();
                state["step"] = "commit";
                string seenByCallback = null;

                IsolatedAppDomainInstallMethodHelper.ExecuteInstallerMethod(context, state, typeof(RecordingStep), "Record", null,
                    savedState => seenByCallback = log.ToString() + savedState["step"]);

                // Record writes "domainId target step", e.g. "2 /opt/desktop commit", which splits
                // on spaces into three fields.
                string[] line = log.ToString().TrimEnd().Split(' ');
                // A domain id that differs from this one shows that the method ran in another
                // AppDomain.
                Assert.NotEqual(AppDomain.CurrentDomain.Id.ToString(), line[0]);
                Assert.Equal(new string[] { "/opt/desktop", "commit" }, new string[] { line[1], line[2] });
                // The callback captures the log text at the moment it runs, so equality with the
                // full log plus "commit" shows it ran after Record and received the saved state.
                Assert.Equal(log.ToString() + "commit", seenByCallback);
            }
            finally
            {
                // Restored in finally, so a failed assertion does not leave the console redirected
                // for later tests.
                Console.SetOut(console);
            }
        }
    }

    /// <summary>
    /// Record prints the id of the domain it runs in, the target parameter and the saved step on
    /// one line, so the test can check all three from the captured console.
    /// </summary>
    public class RecordingStep : MarshalByRefObject
    {
        public void Record(TextWriter log, IDictionary parameters, IDictionary savedState)
        {
            log.WriteLine("{0} {1} {2}", AppDomain.CurrentDomain.Id, parameters["target"], savedState["step"]);
        }
    }
}
