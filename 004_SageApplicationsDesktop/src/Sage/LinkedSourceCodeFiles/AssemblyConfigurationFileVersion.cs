using System;
using System.Reflection;

namespace Sage.LinkedSourceCodeFiles
{
    /// <summary>
    /// The version under which an assembly's configuration is kept and registered.
    /// </summary>
    internal static class AssemblyConfigurationFileVersion
    {
        /// <summary>
        /// The assembly's file version (AssemblyFileVersionAttribute), else its assembly version.
        /// </summary>
        public static Version GetVersion(Assembly assembly)
        {
            AssemblyFileVersionAttribute fileVersion = (AssemblyFileVersionAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyFileVersionAttribute));
            return fileVersion != null ? new Version(fileVersion.Version) : assembly.GetName().Version;
        }
    }
}
