using System.IO;

namespace Sage.Configuration
{
    /// <summary>
    /// Folders of the shared configuration.
    /// </summary>
    public static partial class Paths
    {
        /// <summary>
        /// The named folder under the shared configuration folder (LibraryManager.SharedConfigLocation).
        /// </summary>
        public static string ConfigSubFolder(string name)
        {
            return Path.Combine(LibraryManager.SharedConfigLocation, name);
        }
    }
}
