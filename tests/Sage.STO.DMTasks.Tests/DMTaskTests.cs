/*
 * Drives the Desktop shell with the DM security migration task from start to finish. OpenDesktop
 * copies the shipped Config tree into a fresh temporary folder, edits the DM server availability
 * values and optionally the catalog, points LIBRARY_MANIFEST_PARENT_FOLDER at the copy, starts the
 * messaging host and builds a ShellMainFrame. Tests run the task through the task bar, reach the
 * wizard through the first content window, and observe messages by registering IMessageTarget
 * recorders on the local message board, removing them afterwards. Static shell state and
 * environment variables are process-wide, so parallel test runs are disabled for the assembly.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Sage.Messaging;
using Sage.STO.DMBusiness;
using Sage.STO.DMCommon;
using Sage.STO.DMSecurityManager;
using Sage.UI.AppShell;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Sage.STO.DMTasks.Tests
{
    public class DMTaskTests : IDisposable
    {
        private const string TaskId = "DMSecurityMigration";
        /// <summary>
        /// SecondTaskId contains TaskId, and Replace changes every occurrence, so the copied task
        /// element carries only the second id.
        /// </summary>
        private const string SecondTaskId = "DMSecurityMigration2";
        /// <summary>
        /// Task registry lookups key on task id plus this test process's id.
        /// </summary>
        private static readonly int ProcessId = Process.GetCurrentProcess().Id;
        /// <summary>
        /// OpenDesktop sets this; it stays null if a test never opens the Desktop, which Dispose
        /// checks.
        /// </summary>
        private string _parent;

        public DMTaskTests()
        {
            // The DM windows' count and tool bar buttons belong to the process, which has one shell in the Desktop:
            // each test's shell starts without them.
            typeof(FormContentWindow).GetField("_dmContentWindowCount", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0);
            ((StringCollection)typeof(FormContentWindow).GetField("_toolBarButtonIdList", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
        }

        public void Dispose()
        {
            if (_parent != null)
            {
                Directory.Delete(_parent, true);
            }
        }

        /// <summary>
        /// The Desktop's shipped configuration in a fresh configuration parent folder, with the DM back end's
        /// availability settings; the shell loads its application file. With a second task, the catalog's folder
        /// also holds a copy of the DM task under another id.
        /// </summary>
        private ShellMainFrame OpenDesktop(string documentVault = "Available", string serviceHost = "Available", bool secondTask = false)
        {
            _parent = Path.Combine(Path.GetTempPath(), "dmtest-" + Guid.NewGuid().ToString("N"));
            string config = Path.Combine(_parent, "Config");
            foreach (string file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config"), "*", SearchOption.AllDirectories))
            {
                // The +7 skips the separator and "Config", keeping the following separator. For
                // example, …/bin/Config/Document Management/Server.xml maps to <config>/Document
                // Management/Server.xml.
                string target = config + file.Substring(file.IndexOf(Path.DirectorySeparatorChar + "Config" + Path.DirectorySeparatorChar) + 7);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            string server = Path.Combine(config, "Document Management", "Server.xml");
            // The match is exact text across a newline and four spaces. If the layout differs,
            // nothing changes and both values stay Available; with the default arguments the
            // replacement changes nothing either.
            File.WriteAllText(server, File.ReadAllText(server).Replace(">Available</Value>\n    <Value Name=\"ServiceHost\">Available<",
                ">" + documentVault + "</Value>\n    <Value Name=\"ServiceHost\">" + serviceHost + "<"));
            if (secondTask)
            {
                string catalog = Path.Combine(config, "Common Desktop", "Version 2.0", "Catalog.xml");
                string text = File.ReadAllText(catalog);
                // Only the first Task element is copied. The end index points just past its
                // seven-character closing tag, and the copy is inserted right after it.
                int start = text.IndexOf("<Task "), end = text.IndexOf("</Task>") + 7;
                File.WriteAllText(catalog, text.Insert(end, text.Substring(start, end - start).Replace(TaskId, SecondTaskId)));
            }
            // This variable is process-wide and never restored; each call overwrites it with the
            // new folder.
            Environment.SetEnvironmentVariable("LIBRARY_MANIFEST_PARENT_FOLDER", _parent);
            MessagingHostProcessController.Start();
            return new ShellMainFrame(new[] { Path.Combine(config, "Common Desktop", "Version 2.0", "ApplicationSettings.tmbs") });
        }

        /// <summary>
        /// Runs the task from the shell's task bar.
        /// </summary>
        private static bool RunTask(ShellMainFrame shell, string taskId = TaskId)
        {
            // The tests treat ExecuteTask's return value as whether the task started.
            return shell.Controls.OfType<ITaskBar>().Single().ExecuteTask(taskId);
        }

        /// <summary>
        /// Answers each message box shown with OK, handing its text to seen, until disposed.
        /// </summary>
        private static Timer AnswerMessageBoxes(Action<string> seen)
        {
            // A Windows Forms timer ticks on the UI thread whenever messages are pumped, including
            // inside a modal box's loop, so it can close boxes shown during synchronous calls.
            Timer closer = new Timer();
            closer.Interval = 100;
            closer.Tick += delegate
            {
                // Boxes are found by type name among the open forms, and their text is read from a
                // private field, so this depends on the forms implementation in use.
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
                {
                    seen((string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box));
                    // Setting DialogResult on a modal form closes it and returns OK to the code
                    // that showed it.
                    box.DialogResult = DialogResult.OK;
                }
            };
            closer.Start();
            return closer;
        }

        private static DmSecurityMigrationWizard Wizard(ShellMainFrame shell)
        {
            // The wizard is taken from content window 0, and its window handle is mapped back to
            // its Control.
            return (DmSecurityMigrationWizard)Control.FromHandle((IntPtr)shell.ContentWindows.ItemAt(0).GetWindow());
        }

        [Fact]
        public void RunningTheTaskRegistersItAndOpensTheWizardInTheShell()
        {
            using (ShellMainFrame shell = OpenDesktop())
            {
                Assert.True(RunTask(shell));
                Assert.Equal(TaskId, shell.ActiveTaskRegistry.Find(TaskId, ProcessId).Task.ID);
                Assert.Equal(TaskId, shell.ContentWindows.TaskForWindowAt(0).ID);
                Assert.Same(shell, Wizard(shell).TopLevelControl);
                ((IMessageTarget)shell.ContentWindows.ItemAt(0)).ReceiveMessage(new MessageTypeDescriptor("DM_WHATS_THIS_HELP").Xml, null);

                // A second run keeps one registration and one window, so the open task is reused.
                Assert.True(RunTask(shell));
                Assert.Equal(1, shell.ActiveTaskRegistry.Count);
                Assert.Equal(1, shell.ContentWindows.Count);
            }
        }

        private class FailingTarget : IMessageTarget
        {
            public void ReceiveMessage(string xmlTypeDescriptor, object argument)
            {
                throw new InvalidOperationException("Vault &lt;Main&gt; refused the task.");
            }
        }

        [Fact]
        public void AnErrorAnswerToTaskStartIsShownAndNothingRuns()
        {
            using (ShellMainFrame shell = OpenDesktop())
            {
                FailingTarget failing = new FailingTarget();
                // With a target registered for DocumentManagement.TaskStart, the start request
                // reaches FailingTarget, and its exception becomes the answer.
                shell.LocalMessageBoard.TargetCache.AddRunningTarget("DocumentManagement.TaskStart", failing);
                string shown = null;
                using (AnswerMessageBoxes(text => shown = text))
                {
                    RunTask(shell);
                }
                shell.LocalMessageBoard.TargetCache.RemoveRunningTarget("DocumentManagement.TaskStart", failing);

                // The thrown text contained &lt; and &gt; entities; the box shows them decoded.
                Assert.Equal("Vault <Main> refused the task.", shown);
                Assert.Equal(0, shell.ActiveTaskRegistry.Count);
                Assert.Equal(0, shell.ContentWindows.Count);
            }
        }

        [Theory]
        [InlineData("Available", "Available", true, "msgRemotingUp")]
        [InlineData("Unavailable", "Available", false, "msgDvDown")]
        [InlineData("ImpersonationFailed", "Available", false, "msgDVImpersonationFailed")]
        [InlineData("Available", "Unavailable", false, "msgServiceHostDown")]
        public void ThePolicyFollowsTheBackEndAndSaysWhy(string documentVault, string serviceHost, bool available, string description)
        {
            using (ShellMainFrame shell = OpenDesktop(documentVault, serviceHost))
            {
                RemoteAvailabilityPolicy policy = new RemoteAvailabilityPolicy();
                policy.DoInitialize(shell);
                Assert.Equal(available, policy.ValueForFolder);
                // The resource properties are internal static, so they are looked up as NonPublic
                // by the name given in the row.
                Assert.Equal(typeof(Resources.DMTasks).GetProperty(description, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null), policy.GetPolicyDescription(true));
                // Only the row with both values Available lets the task run and register.
                Assert.Equal(available, RunTask(shell));
                Assert.Equal(available ? 1 : 0, shell.ActiveTaskRegistry.Count);

                bool applied = false;
                policy.PolicyApplied += delegate { applied = true; };
                // PolicyApplied must be raised before SendMessage returns, because the assertion
                // follows immediately.
                MessagingHostProcessController.HostBoard.SendMessage(new MessageTypeDescriptor("DocumentManagement.SettingsChanged").Xml, null);
                Assert.True(applied);
            }
        }

        private class Recorder : IMessageTarget
        {
            public string Received;

            public void ReceiveMessage(string xmlTypeDescriptor, object argument)
            {
                // Only the extended XML is kept, for example <Task Id="DMSecurityMigration" /> for
                // TaskExit. Each new message overwrites the previous one.
                Received = new MessageTypeDescriptorReader(xmlTypeDescriptor).ExtendedXml;
            }
        }

        [Fact]
        public void CloseFollowsTheWizardAndUnregistersTheTaskWithTaskExit()
        {
            using (ShellMainFrame shell = OpenDesktop())
            {
                Recorder exit = new Recorder();
                shell.LocalMessageBoard.TargetCache.AddRunningTarget("DocumentManagement.TaskExit", exit);
                RunTask(shell);
                // After one Next, closing the content window leaves it open and sends no TaskExit.
                Wizard(shell).Next();
                shell.CloseCurrentContentWindow();
                Assert.Equal(1, shell.ContentWindows.Count);
                Assert.Null(exit.Received);

                // Once the shell announces APPSHELL_CLOSING, the same close goes through and
                // TaskExit carries the task id.
                shell.LocalMessageBoard.SendMessage(new MessageTypeDescriptor(tsAppShellMessages.APPSHELL_CLOSING).Xml, null);
                shell.CloseCurrentContentWindow();
                Assert.Equal(0, shell.ContentWindows.Count);
                shell.LocalMessageBoard.TargetCache.RemoveRunningTarget("DocumentManagement.TaskExit", exit);
                Assert.Equal(0, shell.ActiveTaskRegistry.Count);
                Assert.Equal("<Task Id=\"" + TaskId + "\" />", exit.Received);
            }
        }

        [Fact]
        public void ClosingTheLastWizardTakesWhatsThisOffTheToolBarAndOpeningItAgainShowsItOnce()
        {
            using (ShellMainFrame shell = OpenDesktop())
            {
                ToolStrip toolBar = (ToolStrip)shell.ToolBar;
                RunTask(shell);
                // Opening the wizard adds exactly one button, whose tooltip is the What's This
                // text.
                Assert.Equal(Resources.DMTasks.btnWhatsThis, Assert.Single(toolBar.Items.OfType<ToolStripButton>()).ToolTipText);

                // The content title bar's close button.
                shell.CloseCurrentContentWindow();
                // After the last wizard closes, Items is completely empty, not just free of
                // buttons.
                Assert.Empty(toolBar.Items);

                RunTask(shell);
                // Reopening adds one button, not a second one left from the earlier run.
                Assert.Single(toolBar.Items.OfType<ToolStripButton>());
            }
        }

        [Fact]
        public void FinishingTheWizardClosesItsWindowInTheShell()
        {
            using (ShellMainFrame shell = OpenDesktop())
            {
                RunTask(shell);
                DmSecurityMigrationWizard wizard = Wizard(shell);
                wizard.Next();
                // The second Next finishes the wizard, which disposes it and removes both the
                // window and the task registration.
                wizard.Next();
                Assert.True(wizard.IsDisposed);
                Assert.Equal(0, shell.ContentWindows.Count);
                Assert.Equal(0, shell.ActiveTaskRegistry.Count);
            }
        }

        [Fact]
        public void AFailedRunLeavesTheTaskToRunAgain()
        {
            using (ShellMainFrame shell = OpenDesktop())
            {
                // The document manager cannot be made: caching its connection fails. The task bar shows the error.
                EventHandler<WorkerHandlerEventArgs> failing = delegate { throw new InvalidOperationException("The data folder cannot be reached."); };
                // This is a static event, so it is removed in finally to keep a failed assertion
                // from breaking document manager creation in later tests.
                DocumentManager.ConnectionCacheUpdate += failing;
                try
                {
                    // The error box's text is ignored; the box only needs to be closed.
                    using (AnswerMessageBoxes(delegate { }))
                    {
                        Assert.False(RunTask(shell));
                    }
                }
                finally
                {
                    DocumentManager.ConnectionCacheUpdate -= failing;
                }

                // The failed run left no registration behind, so this run opens the wizard
                // normally.
                Assert.True(RunTask(shell));
                Assert.Same(shell, Wizard(shell).TopLevelControl);
            }
        }

        private class RefreshListener : IMessageTarget
        {
            public DmSecurityMigrationWizard Wizard;
            public object Argument;
            public bool WizardOpen;

            public void ReceiveMessage(string xmlTypeDescriptor, object argument)
            {
                Argument = argument;
                // This records whether the wizard was still undisposed when the refresh arrived.
                WizardOpen = !Wizard.IsDisposed;
            }
        }

        [Fact]
        public void ClosingTheWizardRefreshesSettingsWithItsDocumentManagerBeforeCleanUp()
        {
            using (ShellMainFrame shell = OpenDesktop())
            {
                RunTask(shell);
                // The cleanup disposes the wizard and then its document manager.
                RefreshListener refresh = new RefreshListener { Wizard = Wizard(shell) };
                shell.LocalMessageBoard.TargetCache.AddRunningTarget("DocumentManagement.RefreshSettings", refresh);
                shell.CloseCurrentContentWindow();
                // Pending window messages are pumped before the listener is removed and checked.
                Application.DoEvents();
                shell.LocalMessageBoard.TargetCache.RemoveRunningTarget("DocumentManagement.RefreshSettings", refresh);

                Assert.IsType<DocumentManager>(refresh.Argument);
                // A DocumentManager argument together with an open wizard pins the order: the
                // refresh comes first, then the cleanup.
                Assert.True(refresh.WizardOpen);
            }
        }

        [Fact]
        public void WhatsThisGoesToTheWindowLeftOpenAfterAnotherCloses()
        {
            using (ShellMainFrame shell = OpenDesktop(secondTask: true))
            {
                ToolStrip toolBar = (ToolStrip)shell.ToolBar;
                RunTask(shell);
                string first = shell.ContentWindows.ItemAt(0).ID;
                RunTask(shell, SecondTaskId);
                // Making the first task's window current means the close below removes it and not
                // the second task's window.
                shell.ContentWindows.ShowWindow(first);
                shell.CloseCurrentContentWindow();
                Assert.Equal(SecondTaskId, shell.ContentWindows.TaskForWindowAt(0).ID);

                // The single remaining button is clicked after the first window closed, so it has
                // to serve the second window. Closing that window then empties the tool bar.
                Assert.Single(toolBar.Items.OfType<ToolStripButton>()).PerformClick();
                shell.CloseCurrentContentWindow();
                Assert.Empty(toolBar.Items);
            }
        }
    }
}
