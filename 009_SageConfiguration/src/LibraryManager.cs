using System;
using System.IO;

namespace Sage.Configuration
{
    /// <summary>
    /// Locates the shared configuration, shared libraries and user configuration folders. The
    /// LIBRARY_MANIFEST_PARENT_FOLDER variable names their parent; unset, it is Sage\Common in the
    /// user's application data folder.
    /// </summary>
    public static class LibraryManager
    {
        public static string SharedConfigLocation
        {
            get { return Path.Combine(ParentFolder, "Config"); }
        }

        public static string SharedLibrariesLocation
        {
            get { return Path.Combine(ParentFolder, "Libraries"); }
        }

        public static string UserConfigLocation
        {
            get { return Path.Combine(ParentFolder, "UserConfig"); }
        }

        private static string ParentFolder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("LIBRARY_MANIFEST_PARENT_FOLDER");
                if (string.IsNullOrEmpty(folder))
                {
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Path.Combine("Sage", "Common"));
                }

                return folder;
            }
        }
    }
}
