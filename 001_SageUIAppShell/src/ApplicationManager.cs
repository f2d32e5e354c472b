/*
 * Builds and starts an application inside a shell host window from an XML configuration, then
 * coordinates its orderly shutdown. A configuration file (validated through ApplicationFile) or an
 * XML string reaches LoadFromXml, which runs a fixed sequence: it reads the single Application
 * element's attributes, applies theme colors, initializes the catalog, loads snapins, restores
 * window and application state, creates and initializes the primary and extension app drivers,
 * sets default tasks and configures docking. Extension snapin and driver locations come from keyed
 * values stored under an Extensions location derived from the ExtensionConfigPath attribute.
 * CanClose polls content windows, then secondary drivers, then the primary driver, and Close shuts
 * them down in that same order. The _canClose flag makes CanClose refuse while a load is running,
 * and named-property lookups go to a resolver that is created on first use.
 */
using System;
using System.Collections;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;

using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

using Sage;
using Sage.Activation;
using Sage.IO;
using Sage.Configuration;
using Sage.Diagnostics;
using Sage.Messaging;
using Sage.Reflection;
using Sage.UI.Themes;
using Sage.UI.WindowsAPI;
using Sage.Xml;

namespace Sage.UI.AppShell
{
    /// <summary>
    /// Orchestrates the loading, construction, and initialization of an
    /// Application inside an ApplicationShell window.
    /// </summary>
    /// <remarks>
    /// The ApplicationManager reads a Shell Application Configuration file (.tmbs)
    /// </remarks>
    internal class ApplicationManager : INamedProperty
    {
        #region constants
        public int MIN_NAME_SIZE = 1;
        public int MAX_NAME_SIZE = 20;
        /// <summary>
        /// The "//" prefix matches an element at any depth. LoadAppDrivers and LoadApplicationData
        /// use only the first match for these two queries.
        /// </summary>
        private string APP_DRIVER_QUERY = "//AppDriver";
        private string _catalogProviderQuery = "//CatalogProvider";
        /// <summary>
        /// The number of Tasks elements is checked in LoadDefaultTasks: zero is allowed, one
        /// supplies the default tasks, and more than one throws.
        /// </summary>
        private string TASK_QUERY = "//Tasks";
        /// <summary>
        /// Attribute names read from the single Application element. Most are read with
        /// GetRequiredAttribute, while ComponentsIdentifier, CatalogName and Theme are read only
        /// when AttributeExists reports them.
        /// </summary>
        private string NAME_ATTRIBUTE = "Name";
        private string HELP_FILE_ATTRIBUTE = "HelpFile";
        private string WINDOWING_STYLE_ATTRIBUTE = "WindowingStyle";
        private string TASKBAR_NAME_ATTRIBUTE = "TaskbarName";
        private string TASKBAR_STYLE_ATTRIBUTE = "TaskBarStyle";
        private string DEFAULT_TASKBAR_ICON_SIZE_ATTRIBUTE = "DefaultTaskIconSize";
        private string ALLOW_TASKBAR_CUSTOMIZATION_ATTRIBUTE = "AllowTaskCustomization";
        private string SHOW_CATALOG_ATTRIBUTE = "ShowCatalog";
        private string TASK_TYPE_NAME_ATTRIBUTE = "TaskTypeName";
        /// <summary>
        /// BaseConfigPath is read three times: once as ConfigName, and as the suffix of both the
        /// shared and the user config paths.
        /// </summary>
        private const string BASE_CONFIG_PATH_ATTRIBUTE = "BaseConfigPath";
        /// <summary>
        /// ExtensionConfigPath is the base of ApplicationExtensionsLocation, which is where
        /// AppDriverFiles and SnapinFiles look up extension paths.
        /// </summary>
        private const string _versionIndependentConfigPathAttribute = "ExtensionConfigPath";
        private const string _componentsIdentifierAttribute = "ComponentsIdentifier";
        private string DISABLE_DOCK_WINDOW_MOVING_ATTRIBUTE = "DisableDockWindowMoving";
        private string DISABLE_DOCK_WINDOW_AUTO_HIDE_ATTRIBUTE = "DisableDockWindowAutoHide";
        private string DISABLE_DOCK_WINDOW_FLOAT_ATTRIBUTE = "DisableDockWindowFloat";
        private string ALLOW_TASKBAR_RESETS_ATTRIBUTE = "AllowTaskBarResets";
         private string ALLOW_STARTUP_TASK_SELECTING_ATTRIBUTE = "AllowStartupTaskSelecting";
        private string CATALOG_NAME_ATTRIBUTE = "CatalogName";
        private string SHOW_STATUSBAR_ATTRIBUTE = "ShowStatusBar";
        private string THEME_ATTRIBUTE = "Theme";
        private string TOOLBAR_VISIBLE_BY_DEFAULT_ATTRIBUTE = "ToolbarVisibleByDefault";
        #endregion

        #region Member variables
        private string _name;
        private string _applicationFile;
        /// <summary>
        /// The primary driver comes from the first AppDriver element. It stays null when there is
        /// no such element, which is why CanClose and Close check it for null.
        /// </summary>
        private IAppDriver _appDriver;
        private WindowingStyle _windowingStyle;
        /// <summary>
        /// Kept as "Default" when the Application element has no Theme attribute.
        /// </summary>
        private string _themeName = "Default";
        /// <summary>
        /// Filled on the first access to Theme and reused afterwards, so a later change to
        /// _themeName does not reach it.
        /// </summary>
        private ITheme _theme;
        private bool _showStatusBar = true;
        private string _taskTypeName;
        private readonly TaskBarManager _taskbarManager;
        private readonly SnapinCollection _snapins;
        private readonly IShellHost _hostWindow;
        /// <summary>
        /// Holds extension drivers, each added only after its Initialize returned true. They are
        /// polled and closed before the primary driver.
        /// </summary>
        private readonly ArrayList _secondaryAppDrivers = new ArrayList();
        private string _taskBarName = "TaskBar";
        private bool _allowTaskCustomization = true;
        /// <summary>
        /// Set from outside, for example by CommandLineProcessor from a "-st=" argument.
        /// </summary>
        private string _instanceStartupTask;
        private string _instanceSecondaryStartupTask;
        /// <summary>
        /// Set from outside, for example by CommandLineProcessor from a "-mc=" argument.
        /// </summary>
        private string _modifiedConfigID;
        private string _helpFile;
        private bool _disableDockWindowMoving;
        private bool _disableDockWindowAutoHide;
        private bool _disableDockWindowFloat;
        private TaskBarIconSize _defaultTaskIconSize;
        private bool _allowTaskBarResets = true;
        private bool _allowStartupTaskSelecting = true;
        private INamedProperty _propertyInfo;
        private bool _toolBarVisibleByDefault = true;
        private string _configName;
        private string _versionIndependentConfigPath;
        private string _baseSharedConfigPath;
        private string _baseUserConfigPath;
        /// <summary>
        /// Used in the component XPath "//Root/{0}/Components", so by default plugin factories look
        /// under //Root/AppShell/Components unless the Application element overrides it.
        /// </summary>
        private string _componentsIdentifier = "AppShell";
        /// <summary>
        /// Cleared for the whole of LoadFromXml, so a close request that is processed during one of
        /// its DoEvents calls is refused by CanClose. A finally block sets it back.
        /// </summary>
        private bool _canClose = true;
        /// <summary>
        /// Holds the full OuterXml of the first CatalogProvider element, not only its attributes.
        /// </summary>
        private string _catalogProviderInfo;
        #endregion
        
        /// <summary>
        /// Win32 call that stops painting of one window. Passing 0 releases the lock.
        /// </summary>
        [DllImport("user32.dll")]
		private static extern bool LockWindowUpdate(int windowHandle); 
        
        #region INamedProperty members
        /// <summary>
        /// All three INamedProperty members forward to the PropertyResolver from PropertyInfo,
        /// which is built on the first call.
        /// </summary>
        public object GetPropertyValue(string propName)
        {
            return PropertyInfo.GetPropertyValue(propName);
        }

        public void SetPropertyValue(string propName, object val)
        {
            PropertyInfo.SetPropertyValue(propName, val);
        }

        public bool HasProperty(string propName)
        {
            return PropertyInfo.HasProperty(propName);
        }
        #endregion
        
        #region Properties
        /// <summary>
        /// Name of the Application, as listed in the App Shell file (.tmbs)
        /// config.
        /// </summary>
        public string Name
        {
            get { return _name; }
        }

        public string HelpFile
        {
            get { return _helpFile; }
        }

        public bool DisableDockWindowMoving
        {
            get { return _disableDockWindowMoving; }
        }

        public bool DisableDockWindowAutoHide
        {
            get { return _disableDockWindowAutoHide; }
        }

        public bool DisableDockWindowFloat
        {
            get { return _disableDockWindowFloat; }
        }

        public string ConfigName
        {
            get { return _configName; }
        }

        public string VersionIndependentConfigPath
        {
            get { return _versionIndependentConfigPath; }
        }

        public string BaseSharedConfigPath
        {
            get { return _baseSharedConfigPath; }
        }

        public string BaseUserConfigPath
        {
            get { return _baseUserConfigPath; }
        }

        public string ComponentsIdentifier
        {
            get { return _componentsIdentifier; }
        }

        /// <summary>
        /// Application driver read from the App Shell File (.tmbs) 
        /// config and loaded by the Application Manager.
        /// </summary>
        public IAppDriver AppDrivers
        {
            get { return _appDriver; }
        }

        /// <summary>
        /// Path to the application shell file (.tmbs)
        /// </summary>
        public string ApplicationFile
        {
            get { return _applicationFile; }
            set
            {
                // An empty value fails before the file check. A path to a missing file is logged
                // and causes an ArgumentException, and in both cases _applicationFile keeps its
                // previous value.
                ArgumentValidator.ValidateNonEmptyString(value, "applicationFile", "ShellApplicationManager");
				
                if (!File.Exists(value))
                {
                    string message = String.Format(Strings.ApplicationPathDoesNotExistFormat, value);
                    EventLogger.WriteMessage("ShellApplicationManager", message, MessageType.Error);
                    throw new ArgumentException(message, "applicationFile");
                }
				
                _applicationFile = value;
            }
        }

        /// <summary>
        /// WindowingStyle used to create the ApplicationShell Window.  Should be specified
        /// in the App Shell File (.tmbs).
        /// </summary>
        public WindowingStyle ApplicationWindowingStyle
        {
            get { return _windowingStyle; }
        }

        public bool ShowStatusBar
        {
            get { return _showStatusBar; }
        }

        public string ThemeName
        {
            get { return _themeName; }
        }

        public ITheme Theme
        {
            get
            {
                // The theme is looked up through the host's ThemeManager by name on the first
                // access only. Because ApplyApplicationTheme is that first access during loading,
                // _themeName must already be read by then.
                if (_theme == null)
                {
                    _theme = _hostWindow.ThemeManager.GetTheme(_themeName);
                }
                return _theme;
            }
        }

        /// <summary>
        /// Name of the TaskBar (left side) on the Application Shell Window
        /// </summary>
        public string TaskBarName
        {
            get { return _taskBarName; }
        }

        /// <summary>
        /// Gets the name of the type of task.
        /// </summary>
        public string TaskTypeName
        {
            get { return _taskTypeName; }
        }

        public TaskBarStyle TaskBarStyle
        {
            // The style is stored on the taskbar manager, not in a field here. LoadApplicationData
            // sets it from TaskBarStyle.
            get { return _taskbarManager.Style; }
        }

        public bool AllowTaskCustomization
        {
            get { return _allowTaskCustomization; }
        }

        /// <summary>
        /// Gets the default size of the task bar icons.
        /// </summary>
        /// <value>The default size of the task bar icons.</value>
        public TaskBarIconSize DefaultTaskBarIconSize
        {
            get { return _defaultTaskIconSize; }
        }

        /// <summary>
        /// Determines if the task bar collapse/reset feature should be available 
        /// (True/FALSE).
        /// </summary>
        /// <value>
        /// Specifies <c>TRUE</c> if capable of task bar resets, otherwise
        /// <c>FALSE</c>.
        /// </value>
        public bool AllowTaskBarResets
        {
            get { return _allowTaskBarResets; }
        }

        /// <summary>
        /// Gets whether the startup task select form should be made available to
        /// the end user.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [allow startup task selecting]; otherwise, <c>false</c>.
        /// </value>
        public bool AllowStartupTaskSelecting
        {
            get { return _allowStartupTaskSelecting; }
        }

        /// <summary>
        /// The TaskBar on the ApplicationShell Window
        /// </summary>
        public ITaskBar Tasks
        {
            // This can be null, and LoadDefaultTasks throws if Tasks elements exist while it is.
            get { return _taskbarManager.TaskBar; }
        }

        public ICatalog Catalog
        {
            get { return _taskbarManager.Catalog; }
        }

        public string CatalogName
        {
            get { return _taskbarManager.CatalogName; }
        }

        public string CatalogProviderInfo
        {
            get { return _catalogProviderInfo; }
        }

        /// <summary>
        /// The Snapins on the ApplicationShell Window
        /// </summary>
        public ISnapinWindows Snapins
        {
            get { return _snapins; }
        }

        /// <summary>
        /// If any instances Startup Task is specified it will be treated as
        /// the Default task for the Task Bar.
        /// </summary>
        public string InstanceStartupTask
        {
            get { return _instanceStartupTask; }
            set { _instanceStartupTask = value; }
        }

        /// <summary>
        /// If any instances Secondary Startup Task is specified it will be treated as
        /// the Default task for the Task Bar.
        /// </summary>
        public string InstanceSecondaryStartupTask
        {
            get { return _instanceSecondaryStartupTask; }
            set { _instanceSecondaryStartupTask = value; }
        }

        public string ModifiedConfigID
        {
            get { return _modifiedConfigID; }
            set { _modifiedConfigID = value; }
        }
        #endregion

        #region Private Properties
        /// <summary>
        /// Resolves named properties of this manager.
        /// </summary>
        private INamedProperty PropertyInfo
        {
            get
            {
                // Created on first use and then reused.
                if (_propertyInfo == null)
                {
                    _propertyInfo = new PropertyResolver(this);
                }

                return _propertyInfo;
            }
        }

        /// <summary>
        /// Whether the toolbar should automatically be turned ON when application starts.
        /// </summary>
        public bool ToolbarVisibleByDefault
        {
            get { return _toolBarVisibleByDefault; }
        }
        #endregion

        #region constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="hostWindow">Window host for the application.</param>
        public ApplicationManager(IShellHost hostWindow)
        {
            // The host is validated before anything is built, and both the taskbar manager and the
            // snapin collection are bound to that same host.
            ArgumentValidator.ValidateNonNullReference(hostWindow, "hostWindow", "ShellApplicationManager");
            _hostWindow = hostWindow;
            _taskbarManager = new TaskBarManager(hostWindow);
            _snapins = new SnapinCollection(_hostWindow);
        }

        /// <summary>
        /// Public method allowing the consumer to load.
        /// </summary>
        public void Load()
        {
            // ApplicationFile must have been set first, for example from the command line. The
            // file's existence is checked again here because it may have been removed since the
            // setter ran. Without a usable file an InvalidOperationException is thrown.
            if (_applicationFile != null && File.Exists(_applicationFile))
            {
                LoadFromFile(_applicationFile);
                return;
            }

            throw new InvalidOperationException(Strings.CannotLoadApplicationManagerWithoutValidFile);
        }

        /// <summary>
        /// Public method allowing the consumer to load.
        /// </summary>
        public void LoadFromXml(string xmlApplicationConfig)
        {
            ArgumentValidator.ValidateNonEmptyString(xmlApplicationConfig, "xmlApplicationConfig", GetType().Name);

            XmlDocument doc = new XmlDocument();
            // With no resolver, external resources such as DTDs or external entities referenced by
            // the XML are not fetched while parsing.
            doc.XmlResolver = null;
            doc.LoadXml(xmlApplicationConfig);

            LoadFromXml(doc);
        }

        #endregion

        #region public methods
        /// <summary>
        /// Queries application pieces to see if they are willing to close.
        /// </summary>
        /// <returns>Whether the application should continue closing in an orderly fashion.</returns>
        internal bool CanClose()
        {
            // APPSHELL_CLOSING is broadcast before any component is asked, even when loading is
            // still in progress and the answer will be no.
            bool canClose = true;

            ((IAppShell)_hostWindow).LocalMessageBoard.SendMessage(new MessageTypeDescriptor(tsAppShellMessages.APPSHELL_CLOSING).Xml, null);

            if (!_canClose)
            {
                canClose = false;
            }

            if (canClose)
            {
                // Polling stops at the first refusal. For example, if one content window refuses,
                // no secondary driver and not the primary driver is asked.
                foreach (IContentWindow contentWindow in ((IAppShell)_hostWindow).ContentWindows)
                {
                    if (!contentWindow.CanClose())
                    {
                        canClose = false;
                        break;
                    }
                }

                if (canClose)
                {
                    foreach (IAppDriver driver in _secondaryAppDrivers)
                    {
                        if (!driver.CanClose())
                        {
                            canClose = false;
                            break;
                        }
                    }

                    if (canClose && _appDriver != null && !_appDriver.CanClose())
                    {
                        canClose = false;
                    }
                }
            }

            // APPSHELL_CLOSING_ABORTED is sent only when some part refused, so listeners that
            // reacted to CLOSING can restore their state.
            if (!canClose)
            {
                ((IAppShell)_hostWindow).LocalMessageBoard.SendMessage(new MessageTypeDescriptor(tsAppShellMessages.APPSHELL_CLOSING_ABORTED).Xml, null);
            }

            return canClose;
        }

        /// <summary>
        /// Closes each component contained in the management.
        /// </summary>
        internal void Close()
        {
            // Close does not call CanClose itself. It broadcasts APPSHELL_CLOSE and then closes
            // content windows, secondary drivers and the primary driver in that order.
            IAppShell shell = (IAppShell)_hostWindow;
            shell.LocalMessageBoard.SendMessage(new MessageTypeDescriptor(tsAppShellMessages.APPSHELL_CLOSE).Xml, null);

            foreach (IContentWindow window in shell.ContentWindows)
            {
                window.Close();
            }
            // The list is cleared only after every window has been closed, so the loop never
            // enumerates a list that is being emptied.
            shell.ContentWindows.Clear();

            foreach (IAppDriver driver in _secondaryAppDrivers)
            {
                driver.Close();
            }

            if (_appDriver != null)
            {
                _appDriver.Close();
            }
        }
        #endregion

        #region private methods
        private void LoadFromFile(string fileName)
        {
            // Goes through the property setter so the empty-string and missing-file checks and the
            // error logging apply to this path as well.
            ApplicationFile = fileName;
            XmlDocument doc = new XmlDocument();
            // With no resolver, external resources referenced by the file are not fetched during
            // Load.
            doc.XmlResolver = null;

            doc.Load(fileName);

            LoadFromXml(doc);
        }

        /// <summary>
        /// Initializes the contained Application utilizing the Application File as the
        /// configuration source.
        /// </summary>
        private void LoadFromXml(XmlDocument document)
        {
            try
            {
                // The order below matters. The theme must exist before snapins and drivers create
                // UI, window state is restored before the form is shown, and app drivers run only
                // once the window is visible and its saved layout is applied.
                _canClose = false;
                LoadApplicationData(document);
                ApplyApplicationTheme();
                InitializeCatalog();
                // Lets queued window messages, such as painting, run between the long steps. It
                // can also deliver a close request, which CanClose refuses while _canClose is
                // false.
                Application.DoEvents();
                LoadSnapins();
                // Saved window state is applied while the form is still hidden.
                ShellStateManager.LoadWindowState((ShellMainFrame)_hostWindow);
                Application.DoEvents();
                // Painting is held off while the window is shown and its saved layout is applied,
                // so intermediate layouts are not drawn. The lock is released even when
                // LoadAppState throws.
                LockWindowUpdate((int)((Form)_hostWindow).Handle);
                try
                {
                    ((Form)_hostWindow).Visible = true;
                    ShellStateManager.LoadAppState((ShellMainFrame)_hostWindow);
                }
                finally
                {
                    LockWindowUpdate(0);
                }
                // A driver whose Initialize returns false raises LoadCanceledException here, and
                // the steps after this line are skipped.
                LoadAppDrivers(document);
                ((IAppShell)_hostWindow).LocalMessageBoard.SendMessage(new MessageTypeDescriptor(tsAppShellMessages.APP_DRIVERS_LOADED).Xml, null);
                ((IAppShell)_hostWindow).LocalMessageBoard.SendMessage(new MessageTypeDescriptor(tsAppShellMessages.APP_DRIVERS_INITIALIZATION_COMPLETE).Xml, null);
                Application.DoEvents();
                // Default tasks are set only after the drivers have loaded, and only if a Tasks
                // element exists.
                LoadDefaultTasks(document);
                Application.DoEvents();
                InitializeDockingStyle();
                // Saving of application state is switched on only when every step above has
                // completed without an exception.
                ShellStateManager.AllowAppStateSaving = true;
                ((IAppShell)_hostWindow).StatusBar.Visible = _showStatusBar;
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                // Runs on success and on failure, so a failed load still leaves the shell
                // closable.
                _canClose = true;
            }
        }

        private void LoadApplicationData(XmlDocument document)
        {
            // Exactly one Application element is required anywhere in the document. Zero or two or
            // more throw before any field is changed.
            XmlNodeList applicationNodes = document.SelectNodes("//Application");
            if (applicationNodes.Count == 0)
            {
                // messageLogger not available this early in initialization sequence
                throw new InvalidOperationException(Strings.NoApplicationNodeFoundInConfiguration);
            }
            if (applicationNodes.Count > 1)
            {
                // messageLogger not available this early in initialization sequence
                throw new InvalidOperationException(Strings.MoreThanOneApplicationNodeFound);
            }

            XmlNode applicationNode = applicationNodes[0];

            _name = XmlHelper.GetRequiredAttribute(applicationNode, NAME_ATTRIBUTE);
            _helpFile = XmlHelper.GetRequiredAttribute(applicationNode, HELP_FILE_ATTRIBUTE);
            // Enum.Parse is called with ignoreCase set to true, so casing differences in the value
            // are accepted. A name that is not in the enum throws ArgumentException.
            _windowingStyle = (WindowingStyle)Enum.Parse(typeof(WindowingStyle), XmlHelper.GetRequiredAttribute(applicationNode, WINDOWING_STYLE_ATTRIBUTE), true);
            _taskBarName = XmlHelper.GetRequiredAttribute(applicationNode, TASKBAR_NAME_ATTRIBUTE);
            _defaultTaskIconSize = (TaskBarIconSize)Enum.Parse(typeof(TaskBarIconSize), XmlHelper.GetRequiredAttribute(applicationNode, DEFAULT_TASKBAR_ICON_SIZE_ATTRIBUTE), true);
            // Convert.ToBoolean on a string accepts only "true" or "false" in any casing, with
            // surrounding white space allowed. Values such as "1" or "yes" throw FormatException.
            _allowTaskCustomization = Convert.ToBoolean(XmlHelper.GetRequiredAttribute(applicationNode, ALLOW_TASKBAR_CUSTOMIZATION_ATTRIBUTE));
            _taskTypeName = XmlHelper.GetRequiredAttribute(applicationNode, TASK_TYPE_NAME_ATTRIBUTE);
            _disableDockWindowMoving = Convert.ToBoolean(XmlHelper.GetRequiredAttribute(applicationNode, DISABLE_DOCK_WINDOW_MOVING_ATTRIBUTE));
            _disableDockWindowAutoHide = Convert.ToBoolean(XmlHelper.GetRequiredAttribute(applicationNode, DISABLE_DOCK_WINDOW_AUTO_HIDE_ATTRIBUTE));
            _disableDockWindowFloat = Convert.ToBoolean(XmlHelper.GetRequiredAttribute(applicationNode, DISABLE_DOCK_WINDOW_FLOAT_ATTRIBUTE));
            _allowTaskBarResets = Convert.ToBoolean(XmlHelper.GetRequiredAttribute(applicationNode, ALLOW_TASKBAR_RESETS_ATTRIBUTE));
            _allowStartupTaskSelecting = Convert.ToBoolean(XmlHelper.GetRequiredAttribute(applicationNode, ALLOW_STARTUP_TASK_SELECTING_ATTRIBUTE));
            // ConfigName keeps the raw attribute text, while the two fields below turn the same
            // text into resolved locations.
            _configName = XmlHelper.GetRequiredAttribute(applicationNode, BASE_CONFIG_PATH_ATTRIBUTE);
            _versionIndependentConfigPath = XmlHelper.GetRequiredAttribute(applicationNode, _versionIndependentConfigPathAttribute);

            _baseSharedConfigPath = PathRegistrar.ResolveUrl(String.Format("specialpath://librarymanager.SharedConfigLocation\\{0}", XmlHelper.GetRequiredAttribute(applicationNode, BASE_CONFIG_PATH_ATTRIBUTE)));
            _baseUserConfigPath = PathRegistrar.ResolveUrl(String.Format("specialpath://librarymanager.UserConfigLocation\\{0}", XmlHelper.GetRequiredAttribute(applicationNode, BASE_CONFIG_PATH_ATTRIBUTE)));
            // When the attribute is absent, the "AppShell" default stays in place.
            if (XmlHelper.AttributeExists(applicationNode, _componentsIdentifierAttribute))
            {
                _componentsIdentifier = XmlHelper.GetRequiredAttribute(applicationNode, _componentsIdentifierAttribute);
            }
            
            if (XmlHelper.AttributeExists(applicationNode, CATALOG_NAME_ATTRIBUTE))
            {
                // When CatalogName is absent, the taskbar manager keeps its own catalog name.
                _taskbarManager.CatalogName = XmlHelper.GetRequiredAttribute(applicationNode, CATALOG_NAME_ATTRIBUTE);
            }
            // The status bar visibility is applied here and set again at the end of LoadFromXml.
            _showStatusBar = Convert.ToBoolean(XmlHelper.GetRequiredAttribute(applicationNode, SHOW_STATUSBAR_ATTRIBUTE));
            ((IAppShell)_hostWindow).StatusBar.Visible = _showStatusBar;
            if (XmlHelper.AttributeExists(applicationNode, THEME_ATTRIBUTE))
            {
                // This must be read before the first access to Theme in ApplyApplicationTheme,
                // because the theme object is cached once it has been resolved.
                _themeName = XmlHelper.GetRequiredAttribute(applicationNode, THEME_ATTRIBUTE);
            }
            _taskbarManager.ShowCatalog = Convert.ToBoolean(XmlHelper.GetRequiredAttribute(applicationNode, SHOW_CATALOG_ATTRIBUTE));
            _taskbarManager.Style = (TaskBarStyle)Enum.Parse(typeof(TaskBarStyle), XmlHelper.GetRequiredAttribute(applicationNode, TASKBAR_STYLE_ATTRIBUTE), true);
            _toolBarVisibleByDefault = Convert.ToBoolean(XmlHelper.GetRequiredAttribute(applicationNode, TOOLBAR_VISIBLE_BY_DEFAULT_ATTRIBUTE));

            //Pull Out Catalog Provider Information
            
            XmlNode catalogProviderNode = document.SelectSingleNode(_catalogProviderQuery);
            // A CatalogProvider element is required. Its whole XML is stored for later use through
            // CatalogProviderInfo.
            if (catalogProviderNode == null)
            {
                // messageLogger not available this early in initialization sequence
                throw new InvalidOperationException(Strings.NoCatalogProviderFoundInConfiguration);
            }
            _catalogProviderInfo = catalogProviderNode.OuterXml;
        }

        private void ApplyApplicationTheme()
        {
            // Each theme wrapper reads its colors from the same ITheme. The MenuColors members
            // assigned below are static, so the colors take effect at type level rather than only
            // on this window.
            MenuTheme menuTheme = new MenuTheme(Theme);
            Syncfusion.Windows.Forms.MenuColors.MainMenuBackColor = menuTheme.BackColor;
            Syncfusion.Windows.Forms.MenuColors.MenuBGColor = menuTheme.DropDownBackColor;
            Syncfusion.Windows.Forms.MenuColors.MenuLeftStripColor = menuTheme.LeftStripColor;
            Syncfusion.Windows.Forms.MenuColors.SelColor = menuTheme.SelectionColor;
            Syncfusion.Windows.Forms.MenuColors.MenuTextColor = menuTheme.TextColor;
            Syncfusion.Windows.Forms.MenuColors.DisabledMenuTextColorBase = menuTheme.DisabledTextColor;
            
            ToolBarTheme toolBarTheme = new ToolBarTheme(Theme);
            Syncfusion.Windows.Forms.MenuColors.CommandBarBackColor = toolBarTheme.BackColor;

            // The title bar is drawn as a gradient from BackGradient1 to BackGradient2, and its
            // BackColor is set to the second gradient color.
            ContentBarTheme contentBarTheme = new ContentBarTheme(Theme);
            
            ((ShellMainFrame)_hostWindow).WindowTitle.BackColor = contentBarTheme.BackGradient2;
            
            ((ShellMainFrame)_hostWindow).WindowTitle.Color1 = contentBarTheme.BackGradient1;
            ((ShellMainFrame)_hostWindow).WindowTitle.Color2 = contentBarTheme.BackGradient2;
            
            ((ShellMainFrame)_hostWindow).WindowName.ForeColor = contentBarTheme.TextColor;

            // On a low-color desktop the gradient alone may not set the title apart, so a 3D
            // border is added.
            if (Gdi32.LowColorDesktop())
            {
                ((ShellMainFrame)_hostWindow).WindowTitle.BorderStyle = BorderStyle.Fixed3D;
            }

            ContentAreaTheme contentAreaTheme = new ContentAreaTheme(Theme);
            ((ShellMainFrame)_hostWindow).ContentAreaColor = contentAreaTheme.BackColor;
        }

        /// <summary>
        /// Auto-hide and floating map directly onto DockingManager settings. Blocking moves has no
        /// such setting here, so it is done by cancelling drags in OnDragWindow.
        /// </summary>
        private void InitializeDockingStyle()
        {
            _hostWindow.DockingManager.AutoHideEnabled = !_disableDockWindowAutoHide;
            _hostWindow.DockingManager.DisallowFloating = _disableDockWindowFloat;
            _hostWindow.DockingManager.DragAllow += OnDragWindow;
        }

        void OnDragWindow(object sender, Syncfusion.Windows.Forms.Tools.DragAllowEventArgs arguments)
        {
            // The flag is read each time a drag starts. Cancelling the event stops the dock window
            // from being moved.
            if (_disableDockWindowMoving)
            {
                arguments.Cancel = true;
            }
        }

        private void LoadAppDrivers(XmlDocument document)
        {
            XmlNode appDriverNode = document.SelectSingleNode(APP_DRIVER_QUERY);
            // The AppDriver element is optional. Without it only the extension drivers are loaded,
            // and _appDriver stays null.
            if (appDriverNode != null)
            {
                // TypeFactory builds the object from the element. Its class and assembly
                // attributes are quoted in both error messages below.
                object driverObject = TypeFactory.CreateObject(appDriverNode);
                if (driverObject == null)
                {
                    string message = String.Format(Strings.FailedToCreateAppDriverFormat, ((XmlElement)appDriverNode).GetAttribute(TypeFactory.ClassAttribute), ((XmlElement)appDriverNode).GetAttribute(TypeFactory.AssemblyAttribute));
                    EventLogger.WriteMessage("ShellApplicationManager", message, MessageType.Error);
                    throw new ApplicationException(message);
                }

                // An object of the wrong type is reported separately from a failed creation. Both
                // cases are logged and throw ApplicationException.
                _appDriver = driverObject as IAppDriver;
                if (_appDriver == null)
                {
                    string message = String.Format(Strings.TypeDoesNotImplementIAppDriverFormat, ((XmlElement)appDriverNode).GetAttribute(TypeFactory.ClassAttribute), ((XmlElement)appDriverNode).GetAttribute(TypeFactory.AssemblyAttribute));
                    EventLogger.WriteMessage("ShellApplicationManager", message, MessageType.Error);
                    throw new ApplicationException(message);
                }
				
                // Returning false from Initialize cancels the whole load, and no secondary drivers
                // are loaded after that.
                if (!_appDriver.Initialize((IAppShell)_hostWindow))
                {
                    throw new LoadCanceledException();
                }
            }
            
            LoadSecondaryAppDrivers();
        }


        /// <summary>
        /// Path to the Application Extensions Configuration File
        /// </summary>
        public string ApplicationExtensionsLocation
        {
            get
            {
                // For example, an ExtensionConfigPath of "X" gives "X\Extensions".
                return String.Format("{0}\\Extensions", VersionIndependentConfigPath);
            }
        }

        /// <summary>
        /// Locations of the app drivers that need to be loaded by the application manager
        /// </summary>
        public string[] AppDriverFiles
        {
            get
            {
                string[] secondaryFilePaths = null;

                // Reads a computer-scope keyed value set named "Extensions" at
                // ApplicationExtensionsLocation. The Value of each "Extenders" entry is resolved
                // through PathRegistrar into a file or folder path.
                IKeyedValues appShellExtenders = DataRegistry.CreateKeyedValueSet(DataScope.Computer, ApplicationExtensionsLocation, "Extensions");

                IKeyValueSet[] appShellExtenderPaths = appShellExtenders.GetAllKeyValueSets("Extenders");

                if (appShellExtenderPaths.Length > 0)
                {
                    secondaryFilePaths = new string[appShellExtenderPaths.Length];

                    for (int i = 0; i < appShellExtenderPaths.Length; i++)
                    {
                        secondaryFilePaths[i] = PathRegistrar.ResolveUrl(appShellExtenderPaths[i].Value);
                    }
                }
                else
                {
                    // With no entries the result is an empty array rather than null, so the
                    // foreach in LoadSecondaryAppDrivers simply does nothing.
                    secondaryFilePaths = new string[0];
                }

                return secondaryFilePaths;
            }
        }

        private void LoadSecondaryAppDrivers()
        {
            try
            {
                foreach (string fileName in AppDriverFiles)
                {
                    PluginComponentFactory pluginComponentFactory = null;
                    // An entry may name a folder or a single file. An entry that names neither an
                    // existing folder nor an existing file is skipped without any message.
                    if (Directory.Exists(fileName))
                    {
                        pluginComponentFactory = new PluginComponentFactory(new FolderContentsReader(fileName), true);
                    }
                    else if (File.Exists(fileName))
                    {
                        pluginComponentFactory = new PluginComponentFactory(new FileContentsReader(fileName), true);
                    }
                    if (pluginComponentFactory != null)
                    {
                        // With the default identifier this is "//Root/AppShell/Components".
                        pluginComponentFactory.ComponentsExpression = String.Format("//Root/{0}/Components", ComponentsIdentifier);
                        pluginComponentFactory.Load();

                        foreach (object component in pluginComponentFactory.PluginCache)
                        {
                            // Components that are not app drivers are ignored here.
                            if (component is IAppDriver)
                            {
                                IAppDriver driver = component as IAppDriver;

                                // A refusal stops the loop. Drivers that were added before it stay
                                // in _secondaryAppDrivers, so they are still polled and closed
                                // later.
                                if (!driver.Initialize((IAppShell)_hostWindow))
                                {
                                    throw new LoadCanceledException();
                                }
                                _secondaryAppDrivers.Add(driver);
                            }
                        }
                    }
                }
            }
            catch (LoadCanceledException canceledExcept)
            {
                // A cancellation is passed on so LoadFromXml stops. Any other error is only
                // logged, and the shell keeps the drivers loaded so far.
                throw canceledExcept;
            }
            catch (Exception err)
            {
                string message = String.Format(Strings.ErrorOccuredLoadingSecondaryAppDriversFormat, err.Message);
                Sage.Diagnostics.EventLogger.WriteMessage(GetType().Name, message, MessageType.Error);
            }
        }

        private void LoadDefaultTasks(XmlDocument document)
        {
            // The checks run in order: Tasks elements with no taskbar fail first, even when there
            // are several of them, and then more than one Tasks element fails.
            int nodeCount = document.SelectNodes(TASK_QUERY).Count;
            if (_taskbarManager.TaskBar == null && nodeCount > 0)
            {
                string message = Strings.TaskNodesPresentButNoTaskbar;
                EventLogger.WriteMessage("ShellApplicationManager", message, MessageType.Error);
                throw new InvalidOperationException(message);
            }
            if (nodeCount > 1)
            {
                string message = Strings.MoreThanOneTaskNodeFound;
                EventLogger.WriteMessage("ShellApplicationManager", message, MessageType.Error);
                throw new InvalidOperationException(message);
            }

            if (nodeCount == 1)
            {
                // The taskbar receives the whole Tasks element as an XML string.
                _taskbarManager.TaskBar.DefaultTasks = document.SelectSingleNode(TASK_QUERY).OuterXml;
            }
        }

        /// <summary>
        /// Locations of the snapins that need to be loaded by the application manager
        /// </summary>
        public string[] SnapinFiles
        {
            get
            {
                string[] snapinFilePaths = null;

                IKeyedValues appShellExtenders = DataRegistry.CreateKeyedValueSet(DataScope.Computer, ApplicationExtensionsLocation, "Extensions");

                // Same lookup as AppDriverFiles, but it reads the "Snapins" entries of the
                // Extensions set.
                IKeyValueSet[] appShellExtenderPaths = appShellExtenders.GetAllKeyValueSets("Snapins");

                if (appShellExtenderPaths.Length > 0)
                {
                    snapinFilePaths = new string[appShellExtenderPaths.Length];

                    for (int i = 0; i < appShellExtenderPaths.Length; i++)
                    {
                        snapinFilePaths[i] = PathRegistrar.ResolveUrl(appShellExtenderPaths[i].Value);
                    }
                }
                else
                {
                    snapinFilePaths = new string[0];
                }

                return snapinFilePaths;
            }
        }

        private void LoadSnapins()
        {
            try
            {
                foreach (string fileName in SnapinFiles)
                {
                    // Unlike app drivers, snapins are read only from folders. Entries that name a
                    // file are skipped.
                    if (Directory.Exists(fileName))
                    {
                        PluginComponentFactory pluginComponentFactory = new PluginComponentFactory(new FolderContentsReader(fileName), true);
                        pluginComponentFactory.ComponentsExpression = String.Format("//Root/{0}/Components", ComponentsIdentifier);
                        pluginComponentFactory.Load();

                        foreach (object component in pluginComponentFactory.PluginCache)
                        {
                            if (component is ISnapinWindow)
                            {
                                ISnapinWindow snapin = component as ISnapinWindow;
                                // Initialize is called before the snapin is added to the
                                // collection, and its result is not checked.
                                snapin.Initialize((IAppShell)_hostWindow);
                                _snapins.Add(snapin);
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                // Any error stops the remaining snapin loading and is only logged. Snapins added
                // before the error stay in the collection, and the load continues with the next
                // step.
                string message = String.Format(Strings.ErrorOccuredLoadingSnapinWindowsFormat, err.Message);
                EventLogger.WriteMessage(GetType().Name, message, MessageType.Error);
            }
        }

        private void InitializeCatalog()
        {
            _taskbarManager.InitializeCatalog();
        }
        #endregion
    }
}
