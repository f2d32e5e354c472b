/*
 * Tests a product manifest kept as an XML file in a Config folder under the folder named by
 * LIBRARY_MANIFEST_PARENT_FOLDER. They also cover its lite reader, the SIMVersion type and
 * UniqueArrayList. Each test instance points that variable at a fresh temporary folder and, on
 * Dispose, clears the variable and deletes the folder, so saved files never carry from one test to
 * another. Sample builds one suite holding one product and one SIM-managed product; SaveSample
 * writes it, and the other tests read it back by suite name and version.
 */
using System;
using System.IO;
using Sage.Services;
using Xunit;

namespace Sage.Services.Tests
{
    public class ProductManifestTests : IDisposable
    {
        /// <summary>
        /// A new GUID for each test instance gives each test its own folder, and the N format keeps
        /// the name to hex digits in one path segment.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public ProductManifestTests()
        {
            // Set before any manifest is made, because the saved file lands in a Config folder
            // beneath this folder, as the first test checks.
            Environment.SetEnvironmentVariable("LIBRARY_MANIFEST_PARENT_FOLDER", _folder);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("LIBRARY_MANIFEST_PARENT_FOLDER", null);
            // The folder exists only if a test saved something; the true argument also removes the
            // Config subfolder and its file.
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        private static ProductManifest Sample()
        {
            var manifest = new ProductManifest();
            var suite = new Suite { Name = "STO", Version = "9.5", Description = "Office", AlphaVersion = "9.5.0.12" };
            suite.Products.Add(new Product { ProductName = "Accounting", Version = "9.5.1", CurrentVersion = "9.5.2" });
            suite.SIMManagedProducts.Add(new SIMManagedProduct { Name = "Estimating", Version = "9.5.3" });
            manifest.Suites.Add(suite);
            return manifest;
        }

        private static void SaveSample()
        {
            // The manifest is disposable, so the using block disposes it as soon as Save returns.
            using (ProductManifest manifest = Sample())
                manifest.Save();
        }

        [Fact]
        public void SavedManifestLoadsBackFromTheSharedConfigFolder()
        {
            SaveSample();

            Assert.True(File.Exists(Path.Combine(Path.Combine(_folder, "Config"), "ProductManifest.xml")));
            // The true argument gives a manifest loaded from disk. The same suite name with
            // version 9.4 is not found, so lookups match name and version together.
            using (var loaded = new ProductManifest(true))
            {
                Suite suite = loaded.GetSuite("STO", "9.5");
                Assert.Equal("Office", suite.Description);
                Assert.Equal("9.5.1", suite.GetProduct("Accounting").Version);
                Assert.Null(loaded.GetSuite("STO", "9.4"));
            }
        }

        [Fact]
        public void AManifestStartedWithoutAFileReloadsTheFileWrittenByAnotherProgram()
        {
            // No file has been saved yet, yet FileMode.Open succeeds below, so constructing with
            // true leaves a file at GetFileName.
            using (var manifest = new ProductManifest(true))
            {
                // Written over in place, in one write: the file changes once.
                byte[] data = System.Text.Encoding.UTF8.GetBytes(Sample().GetData());
                using (var stream = new FileStream(ProductManifest.GetFileName(), FileMode.Open))
                    stream.Write(data, 0, data.Length);

                // The manifest reloads in the background, so the test polls every 100 ms for up to
                // 10 seconds and then asserts once.
                DateTime end = DateTime.Now.AddSeconds(10);
                while (manifest.GetSuite("STO", "9.5") == null && DateTime.Now < end)
                    System.Threading.Thread.Sleep(100);
                Assert.NotNull(manifest.GetSuite("STO", "9.5"));
            }
        }

        [Fact]
        public void LiteQueriesReadTheSavedManifest()
        {
            SaveSample();
            var lite = new ProductManifestLite();

            Assert.Equal("9.5.1", lite.GetProductVersion("STO", "9.5", "Accounting"));
            Assert.Equal("9.5.2", lite.GetProductCurrentVersion("STO", "9.5", "Accounting"));
            Assert.True(lite.HasProduct("STO", "9.5", "Accounting"));
            Assert.False(lite.HasProduct("STO", "9.5", "Payroll"));
            Assert.Equal("Office", lite.GetSuiteDescription("STO", "9.5"));
            Assert.Equal("9.5.0.12", lite.GetSuiteAlphaVersion("STO", "9.5"));
            // A SIM-managed product is found by putting SIM_MANAGED_PRODUCTS_PREFIX in front of
            // its name.
            Assert.Equal("9.5.3", lite.GetProductVersion("STO", "9.5", ProductManifestLite.SIM_MANAGED_PRODUCTS_PREFIX + "Estimating"));
            // An unknown suite version gives an empty string, not null and not an exception.
            Assert.Equal(string.Empty, lite.GetProductVersion("STO", "9.4", "Accounting"));
        }

        [Fact]
        public void LiteThrowsWhenTheManifestIsMissing()
        {
            // Nothing was saved in this test's folder, so the first query throws an IOException or
            // a subclass of it.
            Assert.ThrowsAny<IOException>(() => new ProductManifestLite().HasProduct("STO", "9.5", "Accounting"));
        }

        [Fact]
        public void SimVersionParsesOrdersAndFormatsTwoToFiveFields()
        {
            // Two to five dotted fields are accepted. One field or six fields throw
            // ArgumentException, and a negative field throws ArgumentOutOfRangeException.
            Assert.Equal("9.5", new SIMVersion("9.5").ToString());
            Assert.Equal("9.5.1.2.3", new SIMVersion("9.5.1.2.3").ToString());
            Assert.Equal("9.5.0", new SIMVersion("9.5", 3).ToString());
            Assert.Equal("9.5.1", new SIMVersion("9.5.1.2").ToString(3));
            Assert.Throws<ArgumentException>(() => new SIMVersion("9"));
            Assert.Throws<ArgumentException>(() => new SIMVersion("1.2.3.4.5.6"));
            Assert.Throws<ArgumentOutOfRangeException>(() => new SIMVersion("9.-1"));
            Assert.Throws<ArgumentException>(() => new SIMVersion("9.5").ToString(3));

            // Fields compare left to right, so 10.0 ranks above 9.5.9. When the shared fields are
            // equal, the version with the extra field is the greater one.
            Assert.True(new SIMVersion("9.5.1") < new SIMVersion("9.5.1.1"));
            Assert.True(new SIMVersion("10.0") > new SIMVersion("9.5.9"));
            Assert.Equal(new SIMVersion("9.5.1"), new SIMVersion("9.5.1"));
            // An empty string compares as lower than 9.5 and gives -1.
            Assert.Equal(-1, new ProductManifestLite().CompareSIMVersions("", "9.5"));
        }

        [Fact]
        public void UniqueArrayListRefusesOnlyADuplicateOfItsUniqueProperties()
        {
            // Suites refuses a repeat of name and version together: the same name with a new
            // version is added, while an exact repeat throws and the count stays at two.
            var suites = new ProductManifest().Suites;
            suites.Add(new Suite { Name = "STO", Version = "9.5" });
            suites.Add(new Suite { Name = "STO", Version = "9.6" });

            Assert.Throws<ArgumentException>(() => suites.Add(new Suite { Name = "STO", Version = "9.5" }));
            Assert.Equal(2, suites.Count);

            // A list built without arguments takes distinct plain strings without refusing any.
            var any = new UniqueArrayList();
            any.Add("one");
            any.Add("two");
            Assert.Equal(2, any.Count);
        }
    }
}
