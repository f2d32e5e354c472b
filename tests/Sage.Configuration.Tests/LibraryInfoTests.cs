/*
 * Builds LibraryManifest files in a temporary configuration parent folder and checks what
 * LibraryInfo reads from them and which exceptions it raises. Each test instance creates its own
 * folder and points LIBRARY_MANIFEST_PARENT_FOLDER at it. Dispose clears the variable and deletes
 * the folder. WriteManifest always overwrites the same Test.LibraryManifest file, so each
 * assertion sees only the manifest written just before it.
 */
using System;
using System.IO;
using Sage.Configuration;
using Sage.Configuration.Internal;
using Xunit;

namespace Sage.Configuration.Tests
{
    public class LibraryInfoTests : IDisposable
    {
        /// <summary>
        /// Prefix of every attribute name in the manifests; each attribute is written as this
        /// prefix plus the attribute's class name.
        /// </summary>
        private const string A = "Sage.Common.Resources.ManagedLibraries.";
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public LibraryInfoTests()
        {
            Directory.CreateDirectory(_folder);
            Environment.SetEnvironmentVariable("LIBRARY_MANIFEST_PARENT_FOLDER", _folder);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("LIBRARY_MANIFEST_PARENT_FOLDER", null);
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Wraps one Library element in the fixed DataLinkerHandlers, pIGetLibraryManifest and
        /// ReportLibraryLocation nesting, with the given ProgId elements inside it.
        /// </summary>
        private string WriteManifest(string libraryAttributes, string progIds)
        {
            string file = Path.Combine(_folder, "Test.LibraryManifest");
            File.WriteAllText(file, "<DataLinkerHandlers><pIGetLibraryManifest><ReportLibraryLocation><Library " + libraryAttributes + ">"
                + progIds + "</Library></ReportLibraryLocation></pIGetLibraryManifest></DataLinkerHandlers>");
            return file;
        }

        private static string ProgId(string independent, string specific)
        {
            return "<ProgId " + A + "VersionIndependentProgIdAttribute='" + independent + "' " + A + "VersionSpecificProgIdAttribute='" + specific + "'/>";
        }

        /// <summary>
        /// A complete library header: set "Set", name "Lib", version 2.1.0, which corresponds to
        /// the folder Set/Lib/2.1.0 under the shared libraries location.
        /// </summary>
        private const string Library = A + "LibrarySetAttribute='Set' " + A + "LibraryNameAttribute='Lib' " + A + "VersionAttribute='2.1.0'";

        [Fact]
        public void ManifestGivesSetNameVersionLocationAndProgIds()
        {
            // The version folder must exist before the library is read; without it the constructor
            // throws LibraryDependancyException, as the second test shows.
            Directory.CreateDirectory(Path.Combine(LibraryManager.SharedLibrariesLocation, "Set/Lib/2.1.0"));
            string file = WriteManifest(Library, ProgId("Lib.Thing", "Lib.Thing.2") + ProgId("Lib.Other", "Lib.Other.2"));

            var info = new LibraryInfo(file);

            Assert.Equal("Set", info.LibrarySetId);
            Assert.Equal("Lib", info.Name);
            Assert.Equal("Set.Lib", info.FullName);
            Assert.Equal(new Version(2, 1, 0), info.Version);
            // The shared libraries location is the Libraries folder under the configuration parent
            // folder.
            Assert.Equal(Path.Combine(Path.Combine(_folder, "Libraries"), "Set/Lib/2.1.0"), info.Location);
            // A lookup with the lower-case key "lib.thing" finds the version-specific ProgId
            // written for Lib.Thing.
            Assert.Equal("Lib.Thing.2", info.ComProgIdMap["lib.thing"]);
            Assert.Equal(2, info.ComProgIdMap.Count);
        }

        [Fact]
        public void BadManifestsThrowSchemaDuplicateAndDependencyErrors()
        {
            // Before the version folder exists, even a valid manifest with no ProgIds fails as a
            // dependency error.
            Assert.Throws<LibraryDependancyException>(() => new LibraryInfo(WriteManifest(Library, "")));

            Directory.CreateDirectory(Path.Combine(LibraryManager.SharedLibrariesLocation, "Set/Lib/2.1.0"));
            // Two independent ProgIds that differ only in case count as duplicates, and the
            // message names the second one, LIB.THING.
            var duplicate = Assert.Throws<DuplicateProgIdException>(() => new LibraryInfo(WriteManifest(Library, ProgId("Lib.Thing", "a") + ProgId("LIB.THING", "b"))));
            Assert.Contains("LIB.THING", duplicate.Message);

            // An empty version-specific ProgId is a schema error.
            Assert.Throws<LibraryManifestSchemaException>(() => new LibraryInfo(WriteManifest(Library, ProgId("Lib.Thing", ""))));
            // A Library element with only a name, lacking set and version, is a schema error.
            Assert.Throws<LibraryManifestSchemaException>(() => new LibraryInfo(WriteManifest(A + "LibraryNameAttribute='Lib'", "")));
            File.WriteAllText(Path.Combine(_folder, "Test.LibraryManifest"), "<DataLinkerHandlers>");
            // Truncated XML is also reported as a schema error, carrying the underlying error as
            // its inner exception.
            var malformed = Assert.Throws<LibraryManifestSchemaException>(() => new LibraryInfo(Path.Combine(_folder, "Test.LibraryManifest")));
            Assert.NotNull(malformed.InnerException);
        }
    }
}
