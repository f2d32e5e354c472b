/*
 * Builds the shell's main window and the gradient panel used as its title bar. The constructor
 * creates the controls and default icons, hands the command line to the application manager, loads
 * the application and runs its startup task if one is named. Content windows are hosted by handle:
 * SetCurrentContentWindow parents each window's control into the content area once, keeps it in
 * _hostedControls under the window ID, and switches windows by toggling visibility;
 * CloseContentWindow drops that entry again. Closing asks the application manager first, then
 * saves state, sets _closing to block further switches, and closes the manager.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Sage.Drawing;
using Sage.Messaging;
using Sage.UI.Themes;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

namespace Sage.UI.AppShell
{
    /// <summary>
    /// A panel painted with a left-to-right gradient from Color1 to Color2; with a 3D border it
    /// shows its plain BackColor instead.
    /// </summary>
    public class GradientPanel : Panel
    {
        private Color _color1 = SystemColors.ActiveCaption;
        private Color _color2 = SystemColors.GradientActiveCaption;

        public GradientPanel()
        {
            // ResizeRedraw repaints the whole gradient on each resize so it stretches rather than
            // leaving stale strips; double buffering with all painting done in WM_PAINT avoids
            // flicker.
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
        }

        public Color Color1
        {
            get { return _color1; }
            set { _color1 = value; Invalidate(); }
        }

        public Color Color2
        {
            get { return _color2; }
            set { _color2 = value; Invalidate(); }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // LinearGradientBrush throws for a rectangle with zero width or height, so an empty
            // client area falls back to the plain background, as a 3D border does.
            if (BorderStyle == BorderStyle.Fixed3D || ClientRectangle.Width == 0 || ClientRectangle.Height == 0)
            {
                base.OnPaintBackground(e);
                return;
            }
            using (LinearGradientBrush brush = new LinearGradientBrush(ClientRectangle, _color1, _color2, LinearGradientMode.Horizontal))
            {
                e.Graphics.FillRectangle(brush, ClientRectangle);
            }
        }
    }

    /// <summary>
    /// The shell's main window. It loads the application file named on the command line: title,
    /// theme, status bar, task bar with the catalog's tasks, snap-ins and app drivers; content
    /// windows of the tasks it runs fill the content area under the title bar. Closing asks every
    /// part first and saves the window and application state.
    /// </summary>
    public class ShellMainFrame : Form, IShellHost, IAppShell, IActiveTaskRegistryProvider
    {
        /// <summary>
        /// Loaded in this order into both image lists, so an entry's position is its icon index;
        /// the close button uses index 7, which is Close.ico.
        /// </summary>
        private static readonly string[] DefaultIconResources = { "New.ico", "TimberlineGeneric.ico", "OPENFOLD.ICO", "Web.ico", "Report.ico", "ReportsDim.ico", "ProhibitedDim.ico", "Close.ico", "CLSDFOLD.ICO" };

        /// <summary>
        /// A new GUID for every frame, so two shells in one process never share an ID.
        /// </summary>
        private readonly string _id = Guid.NewGuid().ToString();
        /// <summary>
        /// The messaging host's board once it has started, so the parts of the process share it.
        /// </summary>
        private readonly LocalMessageBoard _localMessageBoard = MessagingHostProcessController.HostBoard ?? new LocalMessageBoard();
        private readonly ThemeManager _themeManager = new ThemeManager();
        private readonly ActiveTaskRegistry _activeTaskRegistry = new ActiveTaskRegistry();
        private readonly GlobalDataStore _globalDataStore = new GlobalDataStore();
        /// <summary>
        /// _hostedControls maps a content window ID to the control parented into the content area;
        /// _loadedWindows holds the windows whose OnLoad has run, so OnLoad and OnUnload are each
        /// called once per hosting.
        /// </summary>
        private readonly Hashtable _hostedControls = new Hashtable();
        private readonly Hashtable _loadedWindows = new Hashtable();
        private ImageList _smallImages;
        private ImageList _largeImages;
        private ShellImageManager _imageManager;
        private ContentWindowCollection _contentWindows;
        private DockingManager _dockingManager;
        private MenuStrip _menu;
        private ToolStripMenuItem _viewMenu;
        private ToolStripMenuItem _toolBarItem;
        private ShellToolBar _toolBar;
        private StatusStrip _statusBar;
        private Panel _contentPanel;
        private GradientPanel _windowTitle;
        private Label _windowName;
        private Button _closeWindowButton;
        private Panel _contentArea;
        private ApplicationManager _applicationManager;
        private IContentWindow _currentWindow;
        /// <summary>
        /// Set only after a close has been accepted; from then on SetCurrentContentWindow refuses
        /// every switch.
        /// </summary>
        private bool _closing;

        public ShellMainFrame(string[] args)
        {
            // InitializeComponent must run first, because the image lists it fills are handed to
            // the image manager and tool bar built next.
            InitializeComponent();
            _imageManager = new ShellImageManager(_smallImages, _largeImages);
            _toolBar = new ShellToolBar(this, _smallImages);
            Controls.Add(_toolBar);
            _contentWindows = new ContentWindowCollection(this);
            _applicationManager = new ApplicationManager(this);
            // The command line configures the manager before Load; the window text is taken from
            // the loaded application's name afterwards.
            CommandLineProcessor.ProcessCommandLine(_applicationManager, args);
            _applicationManager.Load();
            Text = _applicationManager.Name;
            _menu.BackColor = MenuColors.MainMenuBackColor;
            _menu.ForeColor = MenuColors.MenuTextColor;
            _toolBar.BackColor = MenuColors.CommandBarBackColor;

            // Tasks can be null (TaskBarWidth guards against it too), so the startup task runs
            // only when a task was named and a task bar exists.
            if (!String.IsNullOrEmpty(_applicationManager.InstanceStartupTask) && _applicationManager.Tasks != null)
            {
                _applicationManager.Tasks.ExecuteTask(_applicationManager.InstanceStartupTask);
            }
        }

        #region IShellHost, IAppShell, IActiveTaskRegistryProvider
        public string ID { get { return _id; } }
        public ILocalMessageBoard LocalMessageBoard { get { return _localMessageBoard; } }
        public IContentWindows ContentWindows { get { return _contentWindows; } }
        public IImageManager ImageManager { get { return _imageManager; } }
        public Control StatusBar { get { return _statusBar; } }
        public IToolBar ToolBar { get { return _toolBar; } }
        public IGlobalDataStore GlobalDataStore { get { return _globalDataStore; } }
        public ThemeManager ThemeManager { get { return _themeManager; } }
        public DockingManager DockingManager { get { return _dockingManager; } }
        public INamedProperty ApplicationProperties { get { return _applicationManager; } }
        public ImageList SmallImages { get { return _smallImages; } }
        public ImageList LargeImages { get { return _largeImages; } }
        public IActiveTaskRegistry ActiveTaskRegistry { get { return _activeTaskRegistry; } }
        #endregion

        /// <summary>
        /// The bar above the content area that names the current content window.
        /// </summary>
        public GradientPanel WindowTitle { get { return _windowTitle; } }
        public Label WindowName { get { return _windowName; } }

        public Color ContentAreaColor
        {
            get { return _contentArea.BackColor; }
            set { _contentArea.BackColor = value; }
        }

        internal ApplicationManager Manager { get { return _applicationManager; } }

        internal int TaskBarWidth
        {
            // Reads as zero when there is no task bar, and setting it then does nothing, so
            // restored state needs no task bar.
            get { return _applicationManager.Tasks == null ? 0 : ((Control)_applicationManager.Tasks).Width; }
            set { if (_applicationManager.Tasks != null) ((Control)_applicationManager.Tasks).Width = value; }
        }

        internal bool ToolBarVisible
        {
            get { return _toolBarItem.Checked; }
            // Keeps the menu check mark and the bar's visibility in step; clicking the menu item
            // flips this property.
            set { _toolBarItem.Checked = value; _toolBar.Visible = value; }
        }

        /// <summary>
        /// Hides the current window and shows the given one in the content area; a null window
        /// clears it. Refused (false) while the shell closes or when the current window cannot
        /// be hidden.
        /// </summary>
        public bool SetCurrentContentWindow(ITask task, IContentWindow window)
        {
            if (_closing)
            {
                return false;
            }
            // The old window is hidden only when it differs from the new one and has been hosted;
            // asking to show the current window again skips straight to showing it.
            if (_currentWindow != null && _currentWindow != window && _hostedControls.Contains(_currentWindow.ID))
            {
                // A window that refuses to hide blocks the switch and stays current.
                if (!_currentWindow.CanHide())
                {
                    return false;
                }
                IContentWindowContainerEvents events = _currentWindow as IContentWindowContainerEvents;
                if (events != null)
                {
                    // Deactivation comes before Hide, mirroring OnActivate after Show below.
                    events.OnDeactivate();
                }
                _currentWindow.Hide();
                ((Control)_hostedControls[_currentWindow.ID]).Visible = false;
            }
            _currentWindow = window;
            // A null window clears the title and hides the close button; any previous window has
            // already been hidden above.
            if (window == null)
            {
                _windowName.Text = String.Empty;
                _closeWindowButton.Visible = false;
                return true;
            }

            // On a window's first show, its control is found from the handle it reports and docked
            // to fill the content area.
            if (!_hostedControls.Contains(window.ID))
            {
                Control control = Control.FromHandle((IntPtr)window.GetWindow());
                // A top-level Form cannot be made a child control, so TopLevel is turned off
                // before it is parented.
                if (control is Form)
                {
                    ((Form)control).TopLevel = false;
                }
                if (control != null)
                {
                    control.Parent = _contentArea;
                    control.Dock = DockStyle.Fill;
                }
                // A handle with no managed control still gets an empty placeholder, so later
                // visibility toggles and lookups find an entry.
                _hostedControls[window.ID] = control ?? new Control();
            }
            ((Control)_hostedControls[window.ID]).Visible = true;
            ((Control)_hostedControls[window.ID]).BringToFront();
            IContentWindowContainerEvents containerEvents = window as IContentWindowContainerEvents;
            // OnLoad fires only on the first show of a hosted window, while OnActivate fires on
            // every show.
            if (containerEvents != null && !_loadedWindows.Contains(window.ID))
            {
                _loadedWindows[window.ID] = window;
                containerEvents.OnLoad();
            }
            window.Show();
            if (containerEvents != null)
            {
                containerEvents.OnActivate();
            }
            // The title bar shows the name the window reports at the moment it is shown; it is not
            // updated later.
            _windowName.Text = window.GetName();
            _closeWindowButton.Visible = true;
            return true;
        }

        /// <summary>
        /// Takes the window out of the content area; the collection removes it from its list.
        /// </summary>
        public void CloseContentWindow(string contentWindowId)
        {
            IContentWindow window = _contentWindows.Item(contentWindowId);
            Control control = (Control)_hostedControls[contentWindowId];
            // A control that is already disposed is skipped; this only takes the control out of
            // the content area and does not dispose it.
            if (control != null && !control.IsDisposed)
            {
                _contentArea.Controls.Remove(control);
            }
            _hostedControls.Remove(contentWindowId);
            // OnUnload runs only for windows whose OnLoad ran, so the two calls stay paired.
            if (_loadedWindows.Contains(contentWindowId))
            {
                _loadedWindows.Remove(contentWindowId);
                ((IContentWindowContainerEvents)window).OnUnload();
            }
            // Only the current slot is cleared here; no other window is chosen as current.
            if (_currentWindow == window)
            {
                _currentWindow = null;
                _windowName.Text = String.Empty;
                _closeWindowButton.Visible = false;
            }
        }

        /// <summary>
        /// Closes the current content window if it agrees; its neighbour becomes current.
        /// </summary>
        public void CloseCurrentContentWindow()
        {
            IContentWindow window = _currentWindow;
            // CanClose is asked first; a refusal leaves the window open and current.
            if (window != null && window.CanClose())
            {
                // The window leaves the collection before Close, so it is out of the list while
                // its own close runs.
                _contentWindows.Remove(window.ID);
                window.Close();
                // Deactivated as switching away deactivates it, once its own close cleanup has run.
                IContentWindowContainerEvents events = window as IContentWindowContainerEvents;
                if (events != null)
                {
                    events.OnDeactivate();
                }
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Base handlers run first; if any of them cancels, the application manager is not
            // asked.
            base.OnClosing(e);
            if (e.Cancel)
            {
                return;
            }
            // If the application manager refuses, the close is cancelled and nothing is saved.
            if (!_applicationManager.CanClose())
            {
                e.Cancel = true;
                return;
            }
            // State is saved while the frame still has its bounds and task bar, before _closing
            // blocks window switches and the manager closes.
            ShellStateManager.SaveState(this);
            _closing = true;
            _applicationManager.Close();
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            // Both fields are null while InitializeComponent adds controls and until the
            // constructor adds the tool bar, so reordering waits until every piece exists and then
            // reruns for each control added later.
            if (_contentPanel != null && _toolBar != null)
            {
                // Docking runs from the back of the z-order: menu, tool bar and status bar take the
                // edges first, the docked bars next, and the content panel fills what is left.
                _statusBar.SendToBack();
                _toolBar.SendToBack();
                _menu.SendToBack();
                _contentPanel.BringToFront();
            }
        }

        /// <summary>
        /// Fills both image lists with every embedded icon at 16 and 32 pixels, throwing if a
        /// resource is missing, then builds the menu, status bar, title bar (name label plus close
        /// button) and the nested content panels with layout suspended.
        /// </summary>
        private void InitializeComponent()
        {
            _smallImages = new ImageList();
            _smallImages.ColorDepth = ColorDepth.Depth32Bit;
            _smallImages.ImageSize = new Size(16, 16);
            _largeImages = new ImageList();
            _largeImages.ColorDepth = ColorDepth.Depth32Bit;
            _largeImages.ImageSize = new Size(32, 32);
            Assembly assembly = Assembly.GetExecutingAssembly();
            foreach (string iconName in DefaultIconResources)
            {
                string resource = "Sage.UI.AppShell.Res." + iconName;
                Stream stream = assembly.GetManifestResourceStream(resource);
                if (stream == null)
                {
                    throw new InvalidOperationException(String.Format(Strings.FailedToRetrieveEmbeddedResourceFormat, resource, assembly.FullName));
                }
                using (stream)
                using (Icon icon = new Icon(stream))
                {
                    _smallImages.Images.Add(new Icon(icon, 16, 16));
                    _largeImages.Images.Add(new Icon(icon, 32, 32));
                }
            }

            SuspendLayout();
            ClientSize = new Size(900, 600);
            StartPosition = FormStartPosition.WindowsDefaultLocation;
            _dockingManager = new DockingManager(this);

            _menu = new MenuStrip();
            ToolStripMenuItem fileMenu = new ToolStripMenuItem(Strings.FileItem);
            fileMenu.DropDownItems.Add(Strings.ExitItem, null, delegate { Close(); });
            _viewMenu = new ToolStripMenuItem(Strings.ViewItem);
            _toolBarItem = new ToolStripMenuItem(Strings.MainToolbarName, null, delegate { ToolBarVisible = !ToolBarVisible; });
            _toolBarItem.Checked = true;
            _viewMenu.DropDownItems.Add(_toolBarItem);
            _viewMenu.DropDownOpening += delegate { FillWindowList(); };
            _menu.Items.Add(fileMenu);
            _menu.Items.Add(_viewMenu);
            MainMenuStrip = _menu;

            _statusBar = new StatusStrip();
            _statusBar.Items.Add(new ToolStripStatusLabel());

            _windowName = new Label();
            _windowName.Dock = DockStyle.Fill;
            _windowName.BackColor = Color.Transparent;
            _windowName.TextAlign = ContentAlignment.MiddleLeft;
            _windowName.Font = new Font(Font.FontFamily, 10f, FontStyle.Bold);
            _closeWindowButton = new Button();
            _closeWindowButton.Dock = DockStyle.Right;
            _closeWindowButton.Width = 24;
            _closeWindowButton.FlatStyle = FlatStyle.Flat;
            _closeWindowButton.ImageList = _smallImages;
            _closeWindowButton.ImageIndex = 7;
            _closeWindowButton.Visible = false;
            _closeWindowButton.Click += delegate { CloseCurrentContentWindow(); };
            _windowTitle = new GradientPanel();
            _windowTitle.Dock = DockStyle.Top;
            _windowTitle.Height = 26;
            _windowTitle.Controls.Add(_windowName);
            _windowTitle.Controls.Add(_closeWindowButton);

            _contentArea = new Panel();
            _contentArea.Dock = DockStyle.Fill;
            _contentPanel = new Panel();
            _contentPanel.Dock = DockStyle.Fill;
            _contentPanel.Controls.Add(_contentArea);
            _contentPanel.Controls.Add(_windowTitle);

            Controls.Add(_contentPanel);
            Controls.Add(_statusBar);
            Controls.Add(_menu);
            ResumeLayout(false);
        }

        /// <summary>
        /// Lists the open content windows in the View menu; choosing one shows it.
        /// </summary>
        private void FillWindowList()
        {
            // Item 0 is the tool bar toggle; everything after it is the previous window list,
            // which is rebuilt each time the menu opens.
            while (_viewMenu.DropDownItems.Count > 1)
            {
                _viewMenu.DropDownItems.RemoveAt(1);
            }
            // The separator is added only when there are windows to list below it.
            if (_contentWindows.Count > 0)
            {
                _viewMenu.DropDownItems.Add(new ToolStripSeparator());
            }
            for (int i = 0; i < _contentWindows.Count; i++)
            {
                IContentWindow window = _contentWindows.ItemAt(i);
                ToolStripMenuItem item = new ToolStripMenuItem(window.GetName());
                item.Checked = window == _currentWindow;
                // Only the ID is captured, so a click shows the window through the collection by
                // ID even if the list has changed since the menu was built.
                string windowId = window.ID;
                item.Click += delegate { _contentWindows.ShowWindow(windowId); };
                _viewMenu.DropDownItems.Add(item);
            }
        }
    }
}
