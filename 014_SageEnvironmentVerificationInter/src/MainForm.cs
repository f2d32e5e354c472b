/*
 * Main window of a system verification tool: it lists the loaded system checks in a grid, runs
 * them on a SystemCheckEngine and renders each check's result as HTML in a web browser control.
 * The form is built either empty, in which case Load finds and loads the check assemblies itself,
 * or with an engine and results from a scan that already ran, in which case Load reuses the stop
 * handling to show those results. Engine callbacks that arrive from other threads are passed to
 * the UI thread with Invoke before they touch controls. The _uiState field decides what the
 * results pane shows and whether a fix link may start a ProblemFixerEngine. Custom ssv links in
 * the rendered HTML open additional-information dialogs, start fixes or trigger check-specific
 * actions.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Security.Permissions;
using System.Windows.Forms;

using Sage.Environment.Verification.ObjectModel;

#pragma warning disable 1591

#pragma warning disable 3019, 3021


namespace Sage.Environment.Verification.Internal
{
    /// <summary>
    /// Implements both engine subscriber interfaces so each engine reports progress and its stop
    /// condition back to this form; each callback re-enters itself on the UI thread when it is
    /// called from another thread.
    /// </summary>
    internal sealed class MainForm : Form, ISystemCheckEngineEventsSubscriber, IProblemFixerEngineEventsSubscriber
    {
        // Flash window-related constants.
        private const uint FLASHW_STOP        = 0x00000000;
        private const uint FLASHW_CAPTION     = 0x00000001;
        private const uint FLASHW_TRAY        = 0x00000002;
        private const uint FLASHW_ALL         = 0x00000003;
        private const uint FLASHW_TIMER       = 0x00000004;
        /// <summary>
        /// Equals FLASHW_TIMER (0x4) plus 0x8; combined with caption and tray it makes the window
        /// flash until it is brought to the foreground.
        /// </summary>
        private const uint FLASHW_TIMERNOFG   = 0x0000000C;

        /// <summary>
        /// _uiState starts at its default None, becomes Initializing in Load, then
        /// InitializationComplete once checks are listed, and afterwards moves between Busy and
        /// Ready through SetRunningState and SetFixingState. DisplaySystemCheckResult and the
        /// fixproblem link both read it.
        /// </summary>
        private enum UIState
        {
            None = 0,
            Initializing = 1,
            InitializationComplete = 2,
            Ready = 3,
            Busy = 4
        }

        // Flash window-related structures.
        [StructLayout(LayoutKind.Sequential)]
        private struct FLASHWINFO
        {
            /// <summary>
            /// Filled from Marshal.SizeOf in FlashWindow so the native call receives the size of
            /// the structure as marshalled.
            /// </summary>
            public UInt16 cbSize;
            public IntPtr hwnd;
            public UInt32 dwFlags;
            public UInt16 uCount;
            public UInt32 dwTimeout;
        }

        // Flash window-related P/Invoke methods.
        private static class NativeMethods
        {
            /// <summary>
            /// Only FlashWindowEx is imported, and FlashWindow ignores its return value.
            /// </summary>
            [DllImport("user32.dll")]
            public static extern Int16 FlashWindowEx(ref FLASHWINFO pwfi);
        }

        // Results list of SystemCheckInfo objects.
        private ReadOnlyCollection<SystemCheckInfo>      _systemCheckInfo;

        // SystemCheckEngine instance.
        private SystemCheckEngine                        _systemCheckEngine;
        /// <summary>
        /// Created when a fixproblem link is followed and set back to null in
        /// OnProblemFixerEngineStop, so it is non-null only between the start of a fix and its
        /// stop.
        /// </summary>
        private ProblemFixerEngine                       _problemFixerEngine;

        // ImageManager instance.
        private ImageManager                             _imageManager;

        // HtmlRenderer instance.
        private HtmlRenderer                             _htmlRenderer;

        // Current state of the form 
        private UIState                                  _uiState;

        // Amount to increment progress bar.
        private UInt32                                   _progressIncrement;

        /// <summary>
        /// Set by OnProblemFixerFinished, then read and cleared by OnProblemFixerEngineStop.
        /// </summary>
        private IProblemFixerResult                      _problemFixerResult;

        /// <summary>
        /// Row index of the check that has started but not yet finished, otherwise null;
        /// SetRunningState uses it to decide whether a running icon must be cleared.
        /// </summary>
        private int?                                     _currentlyRunningCheckIndex;

        /// <summary>
        /// The last check whose result page was rendered; ssv-check links are forwarded to its
        /// SystemCheck.
        /// </summary>
        private SystemCheckInfo                          _currentlyDisplayingSystemCheckInfo;

        /// <summary>
        /// When true, Load brings this window to the foreground after it shows the precomputed
        /// results.
        /// </summary>
        private bool                                     _progressFormShowing;

        // Control resource management.
        private System.ComponentModel.IContainer         components;

        // Control declarations.
        private ToolTip                                  _toolTip;
        private StatusStrip                              _statusStrip;
        private ToolStripStatusLabel                     _progressToolStripStatusLabel;
        private ToolStripProgressBar                     _toolStripProgressBar;
        private Button                                   _scanSystemButton;
        private Button                                   _closeButton;
        private Button                                   _saveResultsButton;
        private SplitContainer                           _splitContainer;
        private Panel                                    _dataGridViewPanel;
        private DataGridView                             _dataGridView;
        private Panel                                    _resultsWebBrowserPanel;
        private WebBrowser                               _resultsWebBrowser;
        private Label                                    _summaryResultsImageLabel;
        private ToolStripStatusLabel                     _spacerToolStripStatusLabel;
        private Label                                    _summaryResultsTextLabel;
        private DataGridViewImageColumn                  _imageColumn;
        private DataGridViewTextBoxColumn                _titleColumn;
        private Label                                    _dataGridViewHeaderLabel;
        private Label                                    _webBrowserHeaderLabel;
        private WebBrowser                               _instructionWebBrowser;

        ////////////////////////////////////////////////////////////////////////////////////////////////////////////////
        // Public interface.
        ////////////////////////////////////////////////////////////////////////////////////////////////////////////////
        public MainForm()
        {
            // Used when no scan has run yet; Load then creates the engine and loads the checks
            // itself.
            InitializeComponent();
        }

        /// <summary>
        /// Takes an engine and results from a scan that already ran; a non-null engine sends Load
        /// down its replay branch.
        /// </summary>
        public MainForm(SystemCheckEngine engine, ReadOnlyCollection<SystemCheckInfo> systemCheckInfo, bool progressFormShowing)
        {
            InitializeComponent();
            _systemCheckInfo = systemCheckInfo;
            _systemCheckEngine = engine;
            _progressFormShowing = progressFormShowing;
        }

        ////////////////////////////////////////////////////////////////////////////////////////////////////////////////
        // Implementation.
        ////////////////////////////////////////////////////////////////////////////////////////////////////////////////
        #region Constructor/destructor and UI event handlers

        // Called from disposable cleanup method.
        private void OnDispose(bool disposing)
        {
            // Runs when components is disposed, through the SimpleCallbackComponentDisposer that
            // Load registers. The image manager is disposed and the renderer reference is dropped.
            if (disposing)
            {
                if (_htmlRenderer != null)
                {
                    _htmlRenderer = null;
                }

                if (_imageManager != null)
                {
                    _imageManager.Dispose();
                    _imageManager = null;
                }
            }
        }

        // Load from form construction.
        private void MainForm_Load(object sender, EventArgs e)
        {
            // While the state is Initializing, DisplaySystemCheckResult does nothing, so selection
            // events raised while rows are added below render no page.
            _uiState = UIState.Initializing;

            // Allocate image and HTML content managers, but only outside of the designer.
            if (!IsCurrentlyShowingInDesigner())
            {
                // Created before the renderer, which receives it.
                _imageManager = new ImageManager();
                _htmlRenderer = new HtmlRenderer(_imageManager, this);
            }

            // Stuff the HTML content we want into the web controls.
            _instructionWebBrowser.DocumentText = _htmlRenderer.InstructionPage;

            // Hide the Summary status labels by default; they'll re-appear when the actual run is over.
            _summaryResultsImageLabel.Visible = false;
            _summaryResultsTextLabel.Visible = false;
            
            //Hide the progress bar label
            _webBrowserHeaderLabel.Visible = false;
            
            // Add a callback to clean up the image manager and the HTML renderer.
            components.Add(new SimpleCallbackComponentDisposer(OnDispose));

            // Load system check DLLs.
            if (_systemCheckEngine == null)
            {
                // Fresh start: no scan has run, so checks are discovered and loaded here and the
                // results pane shows the start page.
                _systemCheckEngine = new SystemCheckEngine();

                ReadOnlyCollection<string> candidateAssemblies = Program.GetSystemCheckAssemblyCandidates(Program.ProbingMode);
                Program.LoadSystemChecksFromCandidates(candidateAssemblies);


                // Grab DLL results.
                _systemCheckInfo = Program.SystemChecks;

                // Stuff the list of system check DLL titles into the list box, and change the status bar to "Ready to scan".
                _progressToolStripStatusLabel.Text = Strings.StatusLine_ReadyToScan;
                foreach (SystemCheckInfo info in _systemCheckInfo)
                {
                    // Rows are added in the same order as _systemCheckInfo, so everywhere else in
                    // the form a row index is used directly as an index into that collection.
                    _dataGridView.Rows.Add(new object[] { _imageManager.ImageForSystemCheckInfo(info), info.SystemCheck.Title });
                }
                // Initialization is now complete.
                _uiState = UIState.InitializationComplete;
                // Because the state is InitializationComplete, this renders the start page
                // whatever the argument.
                DisplaySystemCheckResult(null);

            }
            else
            {
                // Replay branch: the scan already ran, so the rows are filled and the normal stop
                // handling is reused to set the status line, the summary, the exit code and the
                // selection of the first failed check.
                foreach (SystemCheckInfo info in _systemCheckInfo)
                {
                    _dataGridView.Rows.Add(new object[] { _imageManager.ImageForSystemCheckInfo(info), info.SystemCheck.Title });
                }
                // SetRunningState(false) inside this call moves _uiState to Ready, which lets the
                // next line render a result page instead of the start page.
                OnSystemCheckEngineStop();
                // Relies on at least one row being selected.
                DisplaySystemCheckResult(_systemCheckInfo[_dataGridView.SelectedRows[0].Index]);
                if (_progressFormShowing)
                {
                    // Brings this form to the front through a wrapper around its window handle.
                    Win32Window win32Window = new Win32Window(Handle);
                    win32Window.SetForegroundWindowOnThread();
                }
            }
        }

        private void _scanSystemButton_Click(object sender, EventArgs e)
        {
            // When the engine is idle, every check is reset and a new run starts; while it runs,
            // the same handler switches between suspend and resume.
            if (!_systemCheckEngine.IsRunning)
            {
                // Sets Busy before the page is rendered below, so DisplaySystemCheckResult shows a
                // result page rather than the start page.
                SetRunningState(true);

                // Move currently selected row back to top.
                _dataGridView.FirstDisplayedCell = _dataGridView.Rows[0].Cells[0];
                // Selecting row 0 lets OnSystemCheckStateUpdate follow the run, because it moves
                // the selection only when the current row is the one just before the check that is
                // starting.
                _dataGridView.CurrentCell = _dataGridView.Rows[0].Cells[0];

                // Clean up the checkboxes next to all the titles in the UI, as well as the result data in all the system checks, from the previous
                // invocation.
                for (int i = 0; i < _dataGridView.Rows.Count; ++i)
                {
                    _dataGridView.Rows[i].Cells[0].Value = _imageManager.Blank;
                    // Grid row i and _systemCheckInfo[i] describe the same check, so both are
                    // cleared together.
                    _systemCheckInfo[i].ResetState();
                }

                // Blow away the error log for a fresh run.
                Program.ClearErrorLog();

                // Show this as the current result.
                DisplaySystemCheckResult(_systemCheckInfo[_dataGridView.SelectedRows[0].Index]);

                // Prepare the progress bar for another trip around the horn.
                _toolStripProgressBar.Value = 0;
                // Integer division spreads 100 over the checks: with 7 checks each start adds 14,
                // so the bar stands at 98 after the last check starts.
                _progressIncrement = Convert.ToUInt32(100 / (_dataGridView.Rows.Count));

                // Start the backround thread.
                _systemCheckEngine.Start(new GuiArgumentProvider(this), this, _systemCheckInfo);
            }
            else
            {
                // This semaphore will swap each time it's set, so it lets us implement pause-and-resume functionality by using the same Button.
                if (!_systemCheckEngine.IsSuspended)
                {
                    _systemCheckEngine.Suspend();
                }
                else
                {
                    _systemCheckEngine.Resume();
                }
            }
        }

        private void _saveResultsButton_Click(object sender, EventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            // The default file name is derived from the end time of the last run.
            saveFileDialog.FileName = Program.DefaultResultsFileName(_systemCheckEngine.EndTime);
            saveFileDialog.Filter = Strings.ResultsFile_Filter;
            saveFileDialog.FilterIndex = 1;
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                // Writes the results of all checks, not just the selected one.
                _htmlRenderer.SaveResultsToFile(saveFileDialog.FileName, _systemCheckEngine.EndTime, _systemCheckInfo);
            }
        }

        private void _closeButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void _dataGridView_RowStateChanged(object sender, DataGridViewRowStateChangedEventArgs e)
        {
            // Raised when a row gains or loses selection; the row index maps directly into
            // _systemCheckInfo.
            if (e.StateChanged == DataGridViewElementStates.Selected)
            {
                DisplaySystemCheckResult(_systemCheckInfo[e.Row.Index]);
            }
        }

        private void _resultsWebBrowser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            if (e.Url.Scheme == "ssv" && e.Url.Host == "additionalinformation")
            {
                e.Cancel = true;
                DisplayAdditionalInformation(Convert.ToInt32(e.Url.LocalPath.TrimStart(new char[] { '/' }), 10));
            }
            else if (e.Url.Scheme == "ssv" && e.Url.Host == "fixproblem")
            {
                e.Cancel = true;
                // A fix may start only in Ready, so not during a scan or another fix, and not
                // before the first scan has finished (InitializationComplete).
                if (_uiState != UIState.Ready)
                {
                    MessageBox.Show(this, Strings.MessageBox_OperationIsCurrentlyRunning, Strings.MessageBox_StartFixCaption, MessageBoxButtons.OK);
                }
                else if (_problemFixerEngine == null)
                {
                    // A new engine is created for each fix and cleared in
                    // OnProblemFixerEngineStop.
                    _problemFixerEngine = new ProblemFixerEngine();
                    IProblemFixerInfo problemFixerInfo = _systemCheckInfo[Convert.ToInt32(e.Url.LocalPath.TrimStart(new char[] { '/' }), 10)].SystemCheckResult.FailureInfo.ProblemFixerInfo;
                    // Busy disables the buttons and blocks further fix links until
                    // OnProblemFixerEngineStop calls SetFixingState(false).
                    SetFixingState(true);

                    _problemFixerEngine.Start(new GuiArgumentProvider(this, problemFixerInfo.Arguments), this, problemFixerInfo);
                }
            }
            else if (e.Url.Scheme == "ssv-check")
            {
                e.Cancel = true;
                // Any ssv-check link is handed to the check whose page is currently displayed,
                // with this form passed along.
                _currentlyDisplayingSystemCheckInfo.SystemCheck.HandleNavigationLink(e.Url, this);
            }
        }

        private void SetRunningState(bool running)
        {
            // Ready after a run allows fix links and lets DisplaySystemCheckResult render result
            // pages.
            _uiState = running? UIState.Busy : UIState.Ready;

            // Update button states.
            _instructionWebBrowser.Visible = false;
            _webBrowserHeaderLabel.Visible = true;
            _scanSystemButton.Enabled = !running;
            _saveResultsButton.Enabled = !running;

            // Swap labels about so scan progress and summary status are never shown at the same time.
            _summaryResultsImageLabel.Visible = !running;
            _summaryResultsTextLabel.Visible = !running;
            _toolStripProgressBar.Visible = running;

            // A check that was still mid-run, with no CheckFinished received, would keep its
            // running icon, so that icon is reset to blank here.
            if (!running && _currentlyRunningCheckIndex != null)
            {
                _dataGridView.Rows[(int) _currentlyRunningCheckIndex].Cells[0].Value = _imageManager.Blank;
            }
        }

        private void SetFixingState(bool fixing)
        {
            // Unlike a scan, a fix also disables Close; closing by other means is still refused in
            // MainForm_FormClosing.
            _uiState = fixing ? UIState.Busy : UIState.Ready;

            // Update button states.
            _closeButton.Enabled = !fixing;
            _scanSystemButton.Enabled = !fixing;
            _saveResultsButton.Enabled = !fixing;
        }

        private void DisplaySystemCheckResult(SystemCheckInfo systemCheckInfo)
        {
            // Initializing shows nothing; InitializationComplete or a null argument shows the
            // start page; otherwise the check's result page is rendered and remembered for
            // ssv-check links.
            if (_uiState != UIState.Initializing)
            {
                if (_uiState != UIState.InitializationComplete && systemCheckInfo != null)
                {
                    _resultsWebBrowser.DocumentText = _htmlRenderer.SystemCheckResultPage(systemCheckInfo);
                    _currentlyDisplayingSystemCheckInfo = systemCheckInfo;
                }
                else
                {
                    _resultsWebBrowser.DocumentText = _htmlRenderer.StartPage;
                }
            }
        }

        private void DisplayAdditionalInformation(int resultIndex)
        {
            // Modal dialog that is disposed as soon as it closes; resultIndex comes from the link
            // path and indexes _systemCheckInfo directly.
            using (AdditionalInformationForm form = new AdditionalInformationForm())
            {
                form.Result = _systemCheckInfo[resultIndex].SystemCheckResult;
                form.ShowDialog();
            }
        }
#endregion

        #region Form closing and finished event handling
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // If the backround thread is still running, offer to interrupt it.
            if (_systemCheckEngine.IsRunning)
            {
                // The scan is paused while the user answers. Yes leaves it suspended while the
                // form closes; No cancels the close and resumes the scan.
                _systemCheckEngine.Suspend();
                if (DialogResult.Yes != MessageBox.Show(this, Strings.MessageBox_ScanOperationIsCurrentlyRunning, Strings.MessageBox_StopScanningCaption, MessageBoxButtons.YesNo))
                {
                    e.Cancel = true;
                    _systemCheckEngine.Resume();
                }
            }
            // A running fix always blocks closing; the user only gets an OK message.
            if (_problemFixerEngine != null && _problemFixerEngine.IsRunning)
            {
                e.Cancel = true;
                MessageBox.Show(this, Strings.MessageBox_OperationIsCurrentlyRunning, Strings.MessageBox_StopFixCaption, MessageBoxButtons.OK);
            }
        }

        private void FlashWindow()
        {
            FLASHWINFO fInfo = default(FLASHWINFO);
            fInfo.cbSize = (UInt16) Marshal.SizeOf(fInfo);
            fInfo.hwnd = this.Handle;
            // Flashes the caption and the taskbar button until the window reaches the foreground;
            // uCount is at its maximum, and a dwTimeout of 0 makes Windows use the cursor blink
            // rate.
            fInfo.dwFlags = FLASHW_CAPTION | FLASHW_TRAY | FLASHW_TIMERNOFG;
            fInfo.uCount = UInt16.MaxValue;
            fInfo.dwTimeout = 0;

            NativeMethods.FlashWindowEx(ref fInfo);
        }
        #endregion

        #region ISystemCheckEngineEventsSubscriber members

        public void OnSystemCheckStateUpdate(object sender, SystemCheckStateUpdateEventArgs args)
        {
            // Invoke is synchronous, so the calling thread waits until this update has been
            // applied on the UI thread.
            if (InvokeRequired)
            {
                Invoke(new EventHandler<SystemCheckStateUpdateEventArgs>(OnSystemCheckStateUpdate), new object[] { sender, args });
            }
            else
            {
                // Stored so SetRunningState can blank this row if the run stops before
                // CheckFinished arrives.
                _currentlyRunningCheckIndex = Convert.ToInt32(args.Index);
                SystemCheckInfo systemCheckInfo = _systemCheckInfo[(int) _currentlyRunningCheckIndex];

                // The check's state is updated before any page is rendered, so a rendered page
                // reflects this event.
                systemCheckInfo.UpdateState(args);

                switch (args.State)
                {
                        
                    case SystemCheckState.CheckStarted:
                        // This moves the currently selected row down to track along with the pass as it cycles through all the results.
                        if (_dataGridView.CurrentCell.RowIndex == (_currentlyRunningCheckIndex - 1))
                        {
                            // Scrolls when the new row lies outside the visible range. Example: 10
                            // visible rows starting at 0 and running index 11 gives 11 > 0 + 10,
                            // so the first displayed row becomes max(0, 11 - 10) = 1.
                            if (_currentlyRunningCheckIndex < _dataGridView.FirstDisplayedScrollingRowIndex || _currentlyRunningCheckIndex > _dataGridView.FirstDisplayedScrollingRowIndex + _dataGridView.DisplayedRowCount(false))
                            {
                                _dataGridView.FirstDisplayedScrollingRowIndex = Math.Max(0, (int)_currentlyRunningCheckIndex - _dataGridView.DisplayedRowCount(false));
                            }

                            // Moving the current cell changes the full-row selection, which raises
                            // RowStateChanged and renders the new row's page.
                            _dataGridView.CurrentCell = _dataGridView.Rows[(int) _currentlyRunningCheckIndex].Cells[0];
                        }

                        _progressToolStripStatusLabel.Text = string.Format(CultureInfo.CurrentUICulture, Strings.StatusLine_ScanningFormat, systemCheckInfo.SystemCheck.Title);
                        // Advances by the per-check increment computed in the scan click handler.
                        _toolStripProgressBar.Value += Convert.ToInt32(_progressIncrement);
                        _dataGridView.Rows[(int) _currentlyRunningCheckIndex].Cells[0].Value = _imageManager.Running;
                        // Only the selected check's page is re-rendered; the other checks update
                        // just their grid icon.
                        if (args.Index == _dataGridView.SelectedRows[0].Index)
                        {
                            DisplaySystemCheckResult(systemCheckInfo);
                        }
                        break;
                    // The fix and re-check phases change only the status text and the icon;
                    // FixFinished and ReCheckFinished change nothing here, and the result icon is
                    // set on CheckFinished.
                    case SystemCheckState.FixStarted:
                        _progressToolStripStatusLabel.Text = string.Format(CultureInfo.CurrentUICulture, Strings.StatusLine_FixingFormat, systemCheckInfo.SystemCheck.Title);
                        _dataGridView.Rows[(int)_currentlyRunningCheckIndex].Cells[0].Value = _imageManager.Fixing;
                        if (args.Index == _dataGridView.SelectedRows[0].Index)
                        {
                            DisplaySystemCheckResult(systemCheckInfo);
                        }
                        break;
                    case SystemCheckState.ReCheckStarted:
                        _progressToolStripStatusLabel.Text = string.Format(CultureInfo.CurrentUICulture, Strings.StatusLine_ReScanningFormat, systemCheckInfo.SystemCheck.Title);
                        _dataGridView.Rows[(int)_currentlyRunningCheckIndex].Cells[0].Value = _imageManager.Running;
                        if (args.Index == _dataGridView.SelectedRows[0].Index)
                        {
                            DisplaySystemCheckResult(systemCheckInfo);
                        }
                        break;
                    case SystemCheckState.FixFinished:
                        break;
                    case SystemCheckState.ReCheckFinished:
                        break;
                    case SystemCheckState.CheckFinished:
                        //Below statment is for the highlightment of check result status.
                        _dataGridView.Rows[Convert.ToInt32(args.Index)].Cells[0].Value = _imageManager.ImageForSystemCheckInfo(systemCheckInfo);
                        if (args.Index == _dataGridView.SelectedRows[0].Index)
                        {
                            DisplaySystemCheckResult(systemCheckInfo);
                        }
                        // Cleared so that SetRunningState(false) does not blank this finished
                        // row's result icon.
                        _currentlyRunningCheckIndex = null;
                        break;
                    default:
                        break;
                }
            }
        }

        public void OnSystemCheckEngineStop()
        {
            // Also called directly from MainForm_Load to show the results of a scan that ran
            // before this form existed.
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(OnSystemCheckEngineStop));
            }
            else
            {
                // Each stop condition sets the process exit code, the status line and the summary
                // labels.
                switch (_systemCheckEngine.EngineStopCondition)
                {
                    case EngineStopCondition.CompletedNormally:
                        // The status text mentions fixes only when the engine attempted any.
                        if (_systemCheckEngine.FixesAttemptedCount == 0)
                        {
                            _progressToolStripStatusLabel.Text = string.Format(CultureInfo.CurrentUICulture, Strings.StatusLine_ScanCompleteFormat, _systemCheckEngine.EndTime);
                        }
                        else
                        {
                            _progressToolStripStatusLabel.Text = string.Format(CultureInfo.CurrentUICulture, Strings.StatusLine_ScanCompleteWithFixesFormat, _systemCheckEngine.EndTime, _systemCheckEngine.FixesAttemptedCount);
                        }

                        if (_systemCheckEngine.FailureCount == 0)
                        {
                            System.Environment.ExitCode = Convert.ToInt32(ExitCode.ScanCompletedWithNoFailures);
                            _summaryResultsImageLabel.Image = _imageManager.OK;
                            if (_systemCheckEngine.FixesAttemptedCount == 0)
                            {
                                _summaryResultsTextLabel.Text = Strings.SummaryLine_AllSystemChecksCompletedSuccessfully;
                            }
                            else
                            { 
                                _summaryResultsTextLabel.Text = Strings.SummaryLine_AllSystemChecksCompletedSuccessfullyWithFixes;
                            }
                        }
                        else
                        {
                            System.Environment.ExitCode = Convert.ToInt32(ExitCode.ScanCompletedWithFailures);

                            // Failures that need a restart get the alert image, and other failures
                            // get the critical one; both report the failures out of all checks,
                            // for example 2 of 9.
                            if (_systemCheckEngine.RestartRequired)
                            {
                                _summaryResultsImageLabel.Image = _imageManager.Alert;
                                _summaryResultsTextLabel.Text = string.Format(CultureInfo.CurrentUICulture, Strings.SummaryLine_RestartRequiredScanFailedFormat, _systemCheckEngine.FailureCount, _systemCheckInfo.Count);
                            }
                            else
                            {
                                _summaryResultsImageLabel.Image = _imageManager.Critical;
                                _summaryResultsTextLabel.Text = string.Format(CultureInfo.CurrentUICulture, Strings.SummaryLine_ScanFailedFormat, _systemCheckEngine.FailureCount, _systemCheckInfo.Count);
                            }

                            List<SystemCheckInfo> collection = new List<SystemCheckInfo>(_systemCheckInfo);
                            // Finds the first check whose result is FailedCheck, skipping entries
                            // without a result; selecting that row renders its page through
                            // RowStateChanged and scrolls it into view.
                            int index = collection.FindIndex(delegate(SystemCheckInfo systemCheckInfo) { return systemCheckInfo != null && systemCheckInfo.SystemCheckResult != null && systemCheckInfo.SystemCheckResult.ResultCode == SystemCheckResultCode.FailedCheck; });
                            if (index != -1)
                            {
                                _dataGridView.Rows[index].Selected = true;
                                _dataGridView.FirstDisplayedScrollingRowIndex = index;
                            }
                        }
                        break;
                    case EngineStopCondition.UnexpectedErrorOccurred:
                        System.Environment.ExitCode = Convert.ToInt32(ExitCode.UnexpectedError);
                        _progressToolStripStatusLabel.Text = Strings.StatusLine_OperationHalted;
                        _summaryResultsImageLabel.Image = _imageManager.Critical;
                        _summaryResultsTextLabel.Text = Strings.SummaryLine_AnUnexpectedErrorOccurredDuringScan;

                        // Write to the error log.
                        Program.WriteErrorLogException(_systemCheckEngine.LastException);
                        break;
                    case EngineStopCondition.Aborted:
                        // An aborted run counts as incomplete for the exit code.
                        System.Environment.ExitCode = Convert.ToInt32(ExitCode.ScanIncomplete);
                        _progressToolStripStatusLabel.Text = Strings.StatusLine_OperationCancelled;
                        _summaryResultsImageLabel.Image = _imageManager.Critical;
                        _summaryResultsTextLabel.Text = Strings.SummaryLine_ScanCancelledByTheUser;
                        break;
                    default:
                        break;
                }
                // Flashes the window so it draws attention when it is not in the foreground.
                FlashWindow();

                // Goes back to Ready only after the summary labels are set, then shows those
                // labels.
                SetRunningState(false);

                if (_systemCheckEngine.EngineStopCondition == EngineStopCondition.UnexpectedErrorOccurred)
                {
                    // Shown last, so the form is already back in Ready state behind the modal box.
                    MessageBox.Show(this, Strings.MessageBox_UnexpectedErrorOccurred, Strings.MessageBox_UnexpectedErrorOccurredCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
        #endregion

        #region IProblemFixerEngineEventsSubscriber members

        public void OnProblemFixerFinished(object sender, ProblemFixerEngineEventArgs args)
        {
            if (InvokeRequired)
            {
                Invoke(new EventHandler<ProblemFixerEngineEventArgs>(OnProblemFixerFinished), new object[] { sender, args });
            }
            else
            {
                // Only stored here; OnProblemFixerEngineStop reads it when the engine stops.
                _problemFixerResult = args.ProblemFixerResult;
            }
        }

        public void OnProblemFixerEngineStop()
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(OnProblemFixerEngineStop));
            }
            else
            {
                // On normal completion this relies on OnProblemFixerFinished having already stored
                // the result.
                switch (_problemFixerEngine.EngineStopCondition)
                {
                    case EngineStopCondition.CompletedNormally:
                        _progressToolStripStatusLabel.Text = Strings.StatusLine_FixCompleted;
                        IProblemFixerResult result = _problemFixerResult;
                        string messageToDisplay = null;
                        // The fixer's own message is used when it gives one; otherwise the text
                        // depends on whether the problem was fixed, needs a reboot, or anything
                        // else, which counts as a failure.
                        if (result.UserMessageOverride == null)
                        {
                            if (result.Status == ProblemFixerStatus.Fixed)
                            {
                                messageToDisplay = Strings.MessageBox_ProblemFixerSucessResult;
                            }
                            else if (result.Status == ProblemFixerStatus.RebootRequired)
                            {
                                messageToDisplay = Strings.MessageBox_ProblemFixerSuccessWithReStartResult;
                            }
                            else
                            {
                                messageToDisplay = Strings.MessageBox_ProblemFixerFailedResult;
                            }
                        }
                        else
                        {
                            messageToDisplay = result.UserMessageOverride;
                        }

                        MessageBox.Show(this, messageToDisplay, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        break;
                    case EngineStopCondition.UnexpectedErrorOccurred:
                        _progressToolStripStatusLabel.Text = Strings.StatusLine_OperationHalted;

                        // Write to the error log.
                        Program.WriteErrorLogException(_problemFixerEngine.LastException);
                        break;
                    case EngineStopCondition.Aborted:
                        _progressToolStripStatusLabel.Text = Strings.StatusLine_OperationCancelled;
                        break;
                    default:
                        break;
                }
                FlashWindow();

                // Goes back to Ready, so scans and further fix links work again.
                SetFixingState(false);

                if (_problemFixerEngine.EngineStopCondition == EngineStopCondition.UnexpectedErrorOccurred)
                {
                    MessageBox.Show(this, Strings.MessageBox_UnexpectedErrorOccurred, Strings.MessageBox_UnexpectedErrorOccurredCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }


                // Clearing both lets the next fixproblem link create a fresh engine.
                _problemFixerResult = null;
                _problemFixerEngine  = null;
            }
        }
        #endregion

        ////////////////////////////////////////////////////////////////////////////////////////////////////////////////
        // Private helpers.
        ////////////////////////////////////////////////////////////////////////////////////////////////////////////////
        private static bool IsCurrentlyShowingInDesigner()
        {
            // Treated as the designer when there is no entry assembly and the process is named
            // devenv.
            return Assembly.GetEntryAssembly() == null && Process.GetCurrentProcess().ProcessName == "devenv";
        }

        #region System.Windows.Forms legacy support
        protected override void Dispose(bool disposing)
        {
            // components also holds the disposer registered in Load, so OnDispose runs from here.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates all controls while layout is suspended, takes their sizes, positions and text
        /// from the form's resources, and wires the handlers for the buttons, grid selection,
        /// results browser navigation, Load and FormClosing. The results browser keeps navigation
        /// enabled so its Navigating handler can catch ssv links, while the instruction browser has
        /// navigation turned off.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));
            _toolTip = new ToolTip(components);
            _scanSystemButton = new Button();
            _closeButton = new Button();
            _saveResultsButton = new Button();
            _statusStrip = new StatusStrip();
            _progressToolStripStatusLabel = new ToolStripStatusLabel();
            _toolStripProgressBar = new ToolStripProgressBar();
            _spacerToolStripStatusLabel = new ToolStripStatusLabel();
            _splitContainer = new SplitContainer();
            _dataGridViewPanel = new Panel();
            _dataGridView = new DataGridView();
            _imageColumn = new DataGridViewImageColumn();
            _titleColumn = new DataGridViewTextBoxColumn();
            _dataGridViewHeaderLabel = new Label();
            _resultsWebBrowserPanel = new Panel();
            _resultsWebBrowser = new WebBrowser();
            _webBrowserHeaderLabel = new Label();
            _instructionWebBrowser = new WebBrowser();
            _summaryResultsImageLabel = new Label();
            _summaryResultsTextLabel = new Label();
            _statusStrip.SuspendLayout();
            _splitContainer.Panel1.SuspendLayout();
            _splitContainer.Panel2.SuspendLayout();
            _splitContainer.SuspendLayout();
            _dataGridViewPanel.SuspendLayout();
            ((ISupportInitialize)_dataGridView).BeginInit();
            _resultsWebBrowserPanel.SuspendLayout();
            SuspendLayout();
            //
            // _scanSystemButton
            //
            resources.ApplyResources(_scanSystemButton, "_scanSystemButton");
            _scanSystemButton.Name = "_scanSystemButton";
            _toolTip.SetToolTip(_scanSystemButton, resources.GetString("_scanSystemButton.ToolTip"));
            _scanSystemButton.UseVisualStyleBackColor = true;
            _scanSystemButton.Click += new EventHandler(_scanSystemButton_Click);
            //
            // _closeButton
            //
            resources.ApplyResources(_closeButton, "_closeButton");
            _closeButton.Name = "_closeButton";
            _toolTip.SetToolTip(_closeButton, resources.GetString("_closeButton.ToolTip"));
            _closeButton.UseVisualStyleBackColor = true;
            _closeButton.Click += new EventHandler(_closeButton_Click);
            //
            // _saveResultsButton
            //
            resources.ApplyResources(_saveResultsButton, "_saveResultsButton");
            _saveResultsButton.Name = "_saveResultsButton";
            _toolTip.SetToolTip(_saveResultsButton, resources.GetString("_saveResultsButton.ToolTip"));
            _saveResultsButton.UseVisualStyleBackColor = true;
            _saveResultsButton.Click += new EventHandler(_saveResultsButton_Click);
            //
            // _statusStrip
            //
            _statusStrip.Items.AddRange(new ToolStripItem[] { _progressToolStripStatusLabel, _toolStripProgressBar, _spacerToolStripStatusLabel });
            resources.ApplyResources(_statusStrip, "_statusStrip");
            _statusStrip.Name = "_statusStrip";
            //
            // _progressToolStripStatusLabel
            //
            resources.ApplyResources(_progressToolStripStatusLabel, "_progressToolStripStatusLabel");
            _progressToolStripStatusLabel.Name = "_progressToolStripStatusLabel";
            _progressToolStripStatusLabel.Spring = true;
            //
            // _toolStripProgressBar
            //
            _toolStripProgressBar.Name = "_toolStripProgressBar";
            resources.ApplyResources(_toolStripProgressBar, "_toolStripProgressBar");
            //
            // _spacerToolStripStatusLabel
            //
            resources.ApplyResources(_spacerToolStripStatusLabel, "_spacerToolStripStatusLabel");
            _spacerToolStripStatusLabel.Name = "_spacerToolStripStatusLabel";
            //
            // _splitContainer
            //
            resources.ApplyResources(_splitContainer, "_splitContainer");
            _splitContainer.BackColor = SystemColors.Control;
            _splitContainer.MinimumSize = new Size(300, 250);
            _splitContainer.Name = "_splitContainer";
            _splitContainer.Panel1.Controls.Add(_dataGridViewPanel);
            _splitContainer.Panel2.Controls.Add(_resultsWebBrowserPanel);
            _splitContainer.TabStop = false;
            //
            // _dataGridViewPanel
            //
            _dataGridViewPanel.BackColor = SystemColors.Control;
            _dataGridViewPanel.Controls.Add(_dataGridView);
            _dataGridViewPanel.Controls.Add(_dataGridViewHeaderLabel);
            resources.ApplyResources(_dataGridViewPanel, "_dataGridViewPanel");
            _dataGridViewPanel.Name = "_dataGridViewPanel";
            //
            // _dataGridView
            //
            _dataGridView.AllowUserToAddRows = false;
            _dataGridView.AllowUserToDeleteRows = false;
            _dataGridView.AllowUserToResizeColumns = false;
            _dataGridView.AllowUserToResizeRows = false;
            _dataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            _dataGridView.ColumnHeadersVisible = false;
            _dataGridView.Columns.AddRange(new DataGridViewColumn[] { _imageColumn, _titleColumn });
            resources.ApplyResources(_dataGridView, "_dataGridView");
            _dataGridView.MultiSelect = false;
            _dataGridView.Name = "_dataGridView";
            _dataGridView.ReadOnly = true;
            _dataGridView.RowHeadersVisible = false;
            _dataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            _dataGridView.StandardTab = true;
            _dataGridView.RowStateChanged += new DataGridViewRowStateChangedEventHandler(_dataGridView_RowStateChanged);
            //
            // _imageColumn
            //
            _imageColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            _imageColumn.ImageLayout = DataGridViewImageCellLayout.Zoom;
            resources.ApplyResources(_imageColumn, "_imageColumn");
            _imageColumn.Name = "_imageColumn";
            _imageColumn.ReadOnly = true;
            _imageColumn.Resizable = DataGridViewTriState.True;
            //
            // _titleColumn
            //
            _titleColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(_titleColumn, "_titleColumn");
            _titleColumn.Name = "_titleColumn";
            _titleColumn.ReadOnly = true;
            //
            // _dataGridViewHeaderLabel
            //
            resources.ApplyResources(_dataGridViewHeaderLabel, "_dataGridViewHeaderLabel");
            _dataGridViewHeaderLabel.Name = "_dataGridViewHeaderLabel";
            //
            // _resultsWebBrowserPanel
            //
            _resultsWebBrowserPanel.BackColor = SystemColors.Control;
            _resultsWebBrowserPanel.BorderStyle = BorderStyle.FixedSingle;
            _resultsWebBrowserPanel.Controls.Add(_resultsWebBrowser);
            _resultsWebBrowserPanel.Controls.Add(_webBrowserHeaderLabel);
            resources.ApplyResources(_resultsWebBrowserPanel, "_resultsWebBrowserPanel");
            _resultsWebBrowserPanel.Name = "_resultsWebBrowserPanel";
            //
            // _resultsWebBrowser
            //
            _resultsWebBrowser.AllowWebBrowserDrop = false;
            resources.ApplyResources(_resultsWebBrowser, "_resultsWebBrowser");
            _resultsWebBrowser.IsWebBrowserContextMenuEnabled = false;
            _resultsWebBrowser.MinimumSize = new Size(20, 20);
            _resultsWebBrowser.Name = "_resultsWebBrowser";
            _resultsWebBrowser.WebBrowserShortcutsEnabled = false;
            _resultsWebBrowser.Navigating += new WebBrowserNavigatingEventHandler(_resultsWebBrowser_Navigating);
            //
            // _webBrowserHeaderLabel
            //
            resources.ApplyResources(_webBrowserHeaderLabel, "_webBrowserHeaderLabel");
            _webBrowserHeaderLabel.Name = "_webBrowserHeaderLabel";
            //
            // _instructionWebBrowser
            //
            _instructionWebBrowser.AllowNavigation = false;
            _instructionWebBrowser.AllowWebBrowserDrop = false;
            _instructionWebBrowser.IsWebBrowserContextMenuEnabled = false;
            resources.ApplyResources(_instructionWebBrowser, "_instructionWebBrowser");
            _instructionWebBrowser.MinimumSize = new Size(20, 20);
            _instructionWebBrowser.Name = "_instructionWebBrowser";
            _instructionWebBrowser.ScrollBarsEnabled = false;
            _instructionWebBrowser.TabStop = false;
            _instructionWebBrowser.WebBrowserShortcutsEnabled = false;
            //
            // _summaryResultsImageLabel
            //
            _summaryResultsImageLabel.BackColor = SystemColors.Control;
            resources.ApplyResources(_summaryResultsImageLabel, "_summaryResultsImageLabel");
            _summaryResultsImageLabel.Name = "_summaryResultsImageLabel";
            //
            // _summaryResultsTextLabel
            //
            resources.ApplyResources(_summaryResultsTextLabel, "_summaryResultsTextLabel");
            _summaryResultsTextLabel.BackColor = SystemColors.Control;
            _summaryResultsTextLabel.Name = "_summaryResultsTextLabel";
            //
            // MainForm
            //
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(_instructionWebBrowser);
            Controls.Add(_summaryResultsTextLabel);
            Controls.Add(_summaryResultsImageLabel);
            Controls.Add(_splitContainer);
            Controls.Add(_closeButton);
            Controls.Add(_saveResultsButton);
            Controls.Add(_scanSystemButton);
            Controls.Add(_statusStrip);
            DoubleBuffered = true;
            Name = "MainForm";
            FormClosing += new FormClosingEventHandler(MainForm_FormClosing);
            Load += new EventHandler(MainForm_Load);
            _statusStrip.ResumeLayout(false);
            _statusStrip.PerformLayout();
            _splitContainer.Panel1.ResumeLayout(false);
            _splitContainer.Panel2.ResumeLayout(false);
            _splitContainer.ResumeLayout(false);
            _dataGridViewPanel.ResumeLayout(false);
            ((ISupportInitialize)_dataGridView).EndInit();
            _resultsWebBrowserPanel.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
