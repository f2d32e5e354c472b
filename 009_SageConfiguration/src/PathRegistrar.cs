using System;
using System.IO;

namespace Sage.Configuration
{
    /// <summary>
    /// Named folders of the installed programs, kept in the keyed value set "Paths" (key
    /// "\RegisteredPaths") of the computer scope, and the special-path URLs that name them.
    /// </summary>
    public static class PathRegistrar
    {
        private const string Location = "Registrar";
        private const string SetName = "Paths";
        private const string Key = "\\RegisteredPaths";
        private const string SpecialPathScheme = "specialpath://";
        private const string LibraryManagerPrefix = "librarymanager.";

        public static bool IsRegistered(string name)
        {
            return GetRegisteredPath(name) != null;
        }

        /// <summary>
        /// Null for a name that is not registered.
        /// </summary>
        public static string GetRegisteredPath(string name)
        {
            return DataRegistry.OpenKeyedValueSet(DataScope.Computer, Location, SetName).GetValue(Key, name);
        }

        public static void RegisterPath(string name, string path)
        {
            KeyValueSet set = (KeyValueSet)DataRegistry.OpenKeyedValueSet(DataScope.Computer, Location, SetName);
            set.SetValue(Key, name, path);
            set.Save();
        }

        public static void UnregisterPath(string name)
        {
            KeyValueSet set = (KeyValueSet)DataRegistry.OpenKeyedValueSet(DataScope.Computer, Location, SetName);
            if (set.DeleteValue(Key, name))
            {
                set.Save();
            }
        }

        /// <summary>
        /// Resolves "specialpath://librarymanager.SharedConfigLocation\rest" (or
        /// SharedLibrariesLocation, UserConfigLocation) and "specialpath://RegisteredName\rest" to
        /// a path of this system. Any other text is returned as it is. An unknown name throws.
        /// </summary>
        public static string ResolveUrl(string url)
        {
            string name, relative;
            if (!ConfigLocator.SplitUrl(url, SpecialPathScheme, out name, out relative))
            {
                return url;
            }

            string folder = null;
            if (name.StartsWith(LibraryManagerPrefix, StringComparison.OrdinalIgnoreCase))
            {
                switch (name.Substring(LibraryManagerPrefix.Length).ToLowerInvariant())
                {
                    case "sharedconfiglocation": folder = LibraryManager.SharedConfigLocation; break;
                    case "sharedlibrarieslocation": folder = LibraryManager.SharedLibrariesLocation; break;
                    case "userconfiglocation": folder = LibraryManager.UserConfigLocation; break;
                }
            }
            else
            {
                folder = GetRegisteredPath(name);
            }
            if (folder == null)
            {
                throw new ArgumentException(String.Format("The special path {0} names no known folder.", url), "url");
            }
            return ConfigLocator.Combine(folder, relative);
        }
    }
}
