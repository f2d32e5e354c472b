using System;
using System.Windows.Forms;
using Sage.Drawing;
using Sage.Messaging;
using Sage.UI.Themes;
using Syncfusion.Windows.Forms.Tools;

namespace Sage.UI.AppShell
{
    /// <summary>
    /// Primary tasks open their windows at the front of the shell's list, secondary ones at the end.
    /// </summary>
    public enum TaskType
    {
        Primary,
        Secondary
    }

    /// <summary>
    /// The shell as the parts it hosts see it.
    /// </summary>
    public interface IAppShell
    {
        string ID { get; }
        ILocalMessageBoard LocalMessageBoard { get; }
        IContentWindows ContentWindows { get; }
        IImageManager ImageManager { get; }
        Control StatusBar { get; }
        IToolBar ToolBar { get; }
        IGlobalDataStore GlobalDataStore { get; }
    }

    /// <summary>
    /// The window that hosts an application, as the application manager drives it.
    /// </summary>
    public interface IShellHost
    {
        ThemeManager ThemeManager { get; }
        DockingManager DockingManager { get; }

        /// <summary>
        /// The named properties of the loaded application, such as "CatalogProviderInfo".
        /// </summary>
        INamedProperty ApplicationProperties { get; }

        /// <summary>
        /// The image lists behind the image manager, for controls that show its icons.
        /// </summary>
        ImageList SmallImages { get; }
        ImageList LargeImages { get; }
    }

    public interface IActiveTaskRegistryProvider
    {
        IActiveTaskRegistry ActiveTaskRegistry { get; }
    }

    /// <summary>
    /// Properties read and written by name.
    /// </summary>
    public interface INamedProperty
    {
        object GetPropertyValue(string propName);
        void SetPropertyValue(string propName, object val);
        bool HasProperty(string propName);
    }

    /// <summary>
    /// Drives an application inside the shell; a false Initialize cancels the load.
    /// </summary>
    public interface IAppDriver
    {
        bool Initialize(IAppShell appShell);
        bool CanClose();
        void Close();
    }

    /// <summary>
    /// A window docked beside the content area for the life of the shell.
    /// </summary>
    public interface ISnapinWindow
    {
        string ID { get; }
        void Initialize(IAppShell appShell);

        /// <summary>
        /// The handle of the control that the shell docks.
        /// </summary>
        int GetWindow();
    }

    public interface ISnapinWindows
    {
        int Count { get; }
        bool Contains(string snapinId);
        ISnapinWindow Item(string snapinId);
    }

    /// <summary>
    /// The message ids that the shell sends on its local board.
    /// </summary>
    public sealed class tsAppShellMessages
    {
        private tsAppShellMessages() { }

        public const string APPSHELL_CLOSING = "APPSHELL_CLOSING";
        public const string APPSHELL_CLOSING_ABORTED = "APPSHELL_CLOSING_ABORTED";
        public const string APPSHELL_CLOSE = "APPSHELL_CLOSE";
        public const string APP_DRIVERS_LOADED = "APP_DRIVERS_LOADED";
        public const string APP_DRIVERS_INITIALIZATION_COMPLETE = "APP_DRIVERS_INITIALIZATION_COMPLETE";
    }
}
