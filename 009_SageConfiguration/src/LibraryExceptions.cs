using System;

namespace Sage.Configuration
{
    /// <summary>
    /// A library manifest that is malformed or lacks a required value.
    /// </summary>
    [Serializable]
    public class LibraryManifestSchemaException : Exception
    {
        public LibraryManifestSchemaException(string libraryManifestFile, string message)
            : this(libraryManifestFile, message, null)
        {
        }

        public LibraryManifestSchemaException(string libraryManifestFile, string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// A ProgId listed more than once in a library manifest.
    /// </summary>
    [Serializable]
    public class DuplicateProgIdException : Exception
    {
        public DuplicateProgIdException(string progId, string libraryManifestFile, string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// A library whose install folder is missing.
    /// </summary>
    [Serializable]
    public class LibraryDependancyException : Exception
    {
        public LibraryDependancyException(string libraryFullName, string expectedLocation, string message)
            : base(message)
        {
        }
    }
}
