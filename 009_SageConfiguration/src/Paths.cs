using System;
using System.IO;

namespace Sage.Configuration
{
    /// <summary>
    /// Folders of the shared configuration.
    /// </summary>
    public static partial class Paths
    {
        private const string TsPathScheme = "tsPath://";
        private const string SharedFolderName = "Shared";

        /// <summary>
        /// The named folder under the shared configuration folder (LibraryManager.SharedConfigLocation).
        /// </summary>
        public static string ConfigSubFolder(string name)
        {
            return Path.Combine(LibraryManager.SharedConfigLocation, name);
        }

        /// <summary>
        /// Resolves "tsPath://Shared/rest": the shared folder, where the shared assemblies of the
        /// installed programs are; they are installed beside the program, in its application base.
        /// Any other text is returned as it is; another tsPath folder name throws.
        /// </summary>
        public static string ResolveUrl(string url)
        {
            string name, relative;
            if (!ConfigLocator.SplitUrl(url, TsPathScheme, out name, out relative))
            {
                return url;
            }
            if (String.Compare(name, SharedFolderName, StringComparison.OrdinalIgnoreCase) != 0)
            {
                throw new ArgumentException(String.Format("The path {0} names no known folder.", url), "url");
            }
            return ConfigLocator.Combine(AppDomain.CurrentDomain.BaseDirectory, relative);
        }
    }
}
