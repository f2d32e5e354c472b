using System;
using System.Collections.Generic;

namespace Sage.Configuration
{
    /// <summary>
    /// A component library described by a library manifest.
    /// </summary>
    public interface ILibraryInfo
    {
        SortedList<string, string> ComProgIdMap { get; }
        string FullName { get; }
        string LibraryManifestFile { get; }
        string LibrarySetId { get; }
        string Location { get; }
        string Name { get; }
        Version Version { get; }
    }
}
