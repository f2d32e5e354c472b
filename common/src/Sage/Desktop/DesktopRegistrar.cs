using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Sage.Configuration;

namespace Sage.Desktop
{
    /// <summary>
    /// Registers an installed desktop: its key (such as "Common Desktop 2.0.0") names the folder
    /// of the desktop's assembly among the registered paths.
    /// </summary>
    public static class DesktopRegistrar
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterDesktop(string desktopKey)
        {
            PathRegistrar.RegisterPath(desktopKey, Path.GetDirectoryName(Assembly.GetCallingAssembly().Location));
        }

        public static void UnregisterDesktop(string desktopKey)
        {
            PathRegistrar.UnregisterPath(desktopKey);
        }
    }
}
