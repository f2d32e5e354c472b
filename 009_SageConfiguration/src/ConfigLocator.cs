using System;
using System.IO;

namespace Sage.Configuration
{
    /// <summary>
    /// The program's configuration paths and language, set once at start. Paths may be written
    /// with backslashes; they are turned into this system's separators where they are combined.
    /// </summary>
    public static class ConfigLocator
    {
        private static string _baseVersionIndependentPath = String.Empty;
        private static string _baseConfigPath = String.Empty;
        private static string _applicationFolder;
        private static string _resourceFolder;
        private static int _langId;

        /// <summary>
        /// Relative to the shared configuration folder, for example "Common Desktop".
        /// </summary>
        public static string BaseVersionIndependentPath
        {
            get { return _baseVersionIndependentPath; }
            set { _baseVersionIndependentPath = value; }
        }

        /// <summary>
        /// Relative to the shared configuration folder, for example "Common Desktop\Version 2.0".
        /// </summary>
        public static string BaseConfigPath
        {
            get { return _baseConfigPath; }
            set { _baseConfigPath = value; }
        }

        public static string ApplicationFolder
        {
            get { return _applicationFolder; }
            set { _applicationFolder = value; }
        }

        public static string ResourceFolder
        {
            get { return _resourceFolder; }
            set { _resourceFolder = value; }
        }

        public static int LangId
        {
            get { return _langId; }
            set { _langId = value; }
        }

        /// <summary>
        /// The versioned configuration folder: BaseConfigPath under the shared configuration folder.
        /// </summary>
        public static string ConfigurationFolder
        {
            get { return Combine(LibraryManager.SharedConfigLocation, _baseConfigPath); }
        }

        /// <summary>
        /// Joins a folder and a relative path written with either separator.
        /// </summary>
        internal static string Combine(string folder, string relativePath)
        {
            string relative = (relativePath ?? String.Empty).Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar).TrimStart(Path.DirectorySeparatorChar);
            return relative.Length == 0 ? folder : Path.Combine(folder, relative);
        }

        /// <summary>
        /// Splits "scheme://name\rest" (either separator) into the folder name and the rest; false
        /// for text of another scheme.
        /// </summary>
        internal static bool SplitUrl(string url, string scheme, out string name, out string relative)
        {
            name = relative = null;
            if (url == null || !url.StartsWith(scheme, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            string rest = url.Substring(scheme.Length);
            int separator = rest.IndexOfAny(new char[] { '\\', '/' });
            name = separator < 0 ? rest : rest.Substring(0, separator);
            relative = separator < 0 ? String.Empty : rest.Substring(separator + 1);
            return true;
        }
    }
}
