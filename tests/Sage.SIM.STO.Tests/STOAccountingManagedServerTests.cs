/*
 * Tests which Accounting version STOAccountingManagedServer reports as supported. Each test writes
 * a Config/ProductManifest.xml under a temporary folder and points LIBRARY_MANIFEST_PARENT_FOLDER
 * at that folder for the test's lifetime. Suite builds each suite element by string concatenation,
 * and WriteManifest wraps the suites in the manifest root.
 */
using System;
using System.IO;
using Sage.Services;
using Sage.SIM.STO;
using Sage.Sim.Shared.ManagedServerProducts;
using Xunit;

namespace Sage.SIM.STO.Tests
{
    public class STOAccountingManagedServerTests : IDisposable
    {
        private readonly string _parent = Path.Combine(Path.GetTempPath(), "sto-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The current value is saved before the constructor changes it, so Dispose can restore
        /// this process-wide variable.
        /// </summary>
        private readonly string _oldParent = Environment.GetEnvironmentVariable("LIBRARY_MANIFEST_PARENT_FOLDER");

        public STOAccountingManagedServerTests()
        {
            Environment.SetEnvironmentVariable("LIBRARY_MANIFEST_PARENT_FOLDER", _parent);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("LIBRARY_MANIFEST_PARENT_FOLDER", _oldParent);
            // The folder exists only if WriteManifest ran.
            if (Directory.Exists(_parent))
                Directory.Delete(_parent, true);
        }

        // The suite version the product asks for: Major.Minor of Sage.Services.
        private static string SuiteVersion
        {
            get
            {
                Version v = typeof(ProductManifestLite).Assembly.GetName().Version;
                return v.Major + "." + v.Minor;
            }
        }

        private void WriteManifest(string suites)
        {
            string file = Path.Combine(Path.Combine(_parent, "Config"), "ProductManifest.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "<ProductManifest><Suites>" + suites + "</Suites></ProductManifest>");
        }

        private static string Suite(string name, string version, params string[] products)
        {
            string xml = "<Suite Name=\"" + name + "\" Version=\"" + version + "\"><SIMManagedProducts>";
            for (int i = 0; i < products.Length; i += 2)
                xml += "<SIMManagedProduct Name=\"" + products[i] + "\" Version=\"" + products[i + 1] + "\" />";
            return xml + "</SIMManagedProducts></Suite>";
        }

        [Fact]
        public void SupportedVersion_IsAccountingVersionOfSuiteMatchingSageServicesVersion()
        {
            // Of the three suites, one has the right name but the wrong version, one the wrong
            // name but the right version, and one matches both. Only the third suite's Accounting
            // version, its second product, should be chosen.
            WriteManifest(Suite("Timberline Office", "1.0", "Accounting", "1.0.0.7")
                + Suite("Other Suite", SuiteVersion, "Accounting", "2.0.0.7")
                + Suite("Timberline Office", SuiteVersion, "Estimating", "3.0.0.7", "Accounting", "9.5.1.3"));

            IManagedServerProduct product = new STOAccountingManagedServer();

            Assert.Equal("9.5.1.3", product.SupportedVersion);
        }

        [Fact]
        public void SupportedVersion_IsEmptyWhenManifestHasNoSuchProductOrIsMissing()
        {
            // The product is created before any manifest exists. The second check runs after the
            // manifest file is deleted, covering the missing-file case.
            IManagedServerProduct product = new STOAccountingManagedServer();
            WriteManifest(Suite("Timberline Office", SuiteVersion, "Estimating", "3.0.0.7"));

            Assert.Equal("", product.SupportedVersion);

            File.Delete(ProductManifest.GetFileName());
            Assert.Equal("", product.SupportedVersion);
        }
    }
}
