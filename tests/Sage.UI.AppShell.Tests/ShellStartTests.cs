/*
 * Tests starting and closing the application shell and the parts it is built on. They cover
 * loading title, theme colours and status bar from the application file, refusing malformed
 * application files, and reading the command line. They also cover the close sequence when a
 * content window refuses, the active task registry, and where primary and secondary windows are
 * placed. Tests that open a shell go through Shell.Open, and Dispose deletes every folder written
 * during the test.
 */
using System;
using System.IO;
using System.Threading;
using Sage.Messaging;
using Sage.UI.Themes;
using Xunit;

namespace Sage.UI.AppShell.Tests
{
    public class ShellStartTests : IDisposable
    {
        public void Dispose()
        {
            Shell.DeleteFolders();
        }

        [Fact]
        public void LoadingTheApplicationFileSetsTitleThemeColoursAndStatusBar()
        {
            using (ShellMainFrame shell = Shell.Open())
            {
                // The expected colours come from the Default theme, the Theme that
                // Shell.Application writes into the file.
                ContentBarTheme contentBar = new ContentBarTheme(new ThemeManager().GetTheme("Default"));
                Assert.Equal("Test App", shell.Text);
                Assert.Equal(contentBar.BackGradient1, shell.WindowTitle.Color1);
                Assert.Equal(contentBar.BackGradient2, shell.WindowTitle.Color2);
                Assert.Equal(contentBar.TextColor, shell.WindowName.ForeColor);
                Assert.Equal(new ContentAreaTheme(new ThemeManager().GetTheme("Default")).BackColor, shell.ContentAreaColor);
                Assert.True(shell.StatusBar.Visible);
                // The file sets DisableDockWindowAutoHide to true, which shows up here as
                // auto-hide being disabled.
                Assert.False(shell.DockingManager.AutoHideEnabled);
            }
        }

        [Fact]
        public void ApplicationFilesWithoutOneApplicationNodeOrACatalogProviderFail()
        {
            using (ShellMainFrame shell = Shell.Open())
            {
                ApplicationManager manager = new ApplicationManager(shell);
                // LoadFromXml is given the text directly. Each bad file throws
                // InvalidOperationException carrying its own message from Strings.
                Exception none = Assert.Throws<InvalidOperationException>(() => manager.LoadFromXml("<ApplicationShell/>"));
                Assert.Equal(Strings.NoApplicationNodeFoundInConfiguration, none.Message);

                // Putting an empty Application element right after the opening tag makes two
                // Application nodes.
                string two = Shell.Application().Replace("<ApplicationShell>", "<ApplicationShell><Application/>");
                Exception twice = Assert.Throws<InvalidOperationException>(() => manager.LoadFromXml(two));
                Assert.Equal(Strings.MoreThanOneApplicationNodeFound, twice.Message);

                Exception noCatalog = Assert.Throws<InvalidOperationException>(() => manager.LoadFromXml(Shell.Application(extra: "")));
                Assert.Equal(Strings.NoCatalogProviderFoundInConfiguration, noCatalog.Message);
            }
        }

        [Fact]
        public void CommandLineTakesTheApplicationFileModifiedConfigAndStartupTask()
        {
            using (ShellMainFrame shell = Shell.Open())
            {
                string file = Shell.WriteFiles(Shell.Application());
                ApplicationManager manager = new ApplicationManager(shell);
                // The manager keeps the written file rather than missing.tmbs. Both -st= and
                // -ST=Sales set the startup task, and the result is Sales, not the empty value.
                CommandLineProcessor.ProcessCommandLine(manager, new string[] { "-MC=Config7", "-st=", "missing.tmbs", file, "-ST=Sales" });
                Assert.Equal(file, manager.ApplicationFile);
                Assert.Equal("Config7", manager.ModifiedConfigID);
                Assert.Equal("Sales", manager.InstanceStartupTask);
            }
        }

        [Fact]
        public void CloseRefusedByAContentWindowSendsClosingAborted()
        {
            // No using block here: the shell has to survive the first, refused close before the
            // second Close ends it.
            ShellMainFrame shell = Shell.Open();
            Recorder recorder = new Recorder();
            // The recorder is registered only for the three close messages, so Ids holds just the
            // close sequence.
            shell.LocalMessageBoard.TargetCache.AddRunningTarget(tsAppShellMessages.APPSHELL_CLOSING, recorder);
            shell.LocalMessageBoard.TargetCache.AddRunningTarget(tsAppShellMessages.APPSHELL_CLOSING_ABORTED, recorder);
            shell.LocalMessageBoard.TargetCache.AddRunningTarget(tsAppShellMessages.APPSHELL_CLOSE, recorder);
            Shell.TaskBar(shell).ExecuteTask("A");
            TestWindow window = (TestWindow)Shell.Current(shell);
            try
            {
                // While RefuseClose is set, closing sends APPSHELL_CLOSING and then
                // APPSHELL_CLOSING_ABORTED, and the shell stays open. The finally block resets the
                // switch so other tests get closable windows.
                TestWindow.RefuseClose = true;
                shell.Close();
                Assert.False(shell.IsDisposed);
                Assert.Equal(new object[] { "APPSHELL_CLOSING", "APPSHELL_CLOSING_ABORTED" }, recorder.Ids.ToArray());
            }
            finally
            {
                TestWindow.RefuseClose = false;
            }
            // With the switch off the close completes: APPSHELL_CLOSE is the last message, the
            // window is closed once, and no content windows remain.
            shell.Close();
            Assert.Equal("APPSHELL_CLOSE", recorder.Ids[recorder.Ids.Count - 1]);
            Assert.Equal(1, window.Closes);
            Assert.Equal(0, shell.ContentWindows.Count);
        }

        [Fact]
        public void ActiveTaskRegistryRegistersFindsUnregistersAndReportsChanges()
        {
            ActiveTaskRegistry registry = new ActiveTaskRegistry();
            ITask task = new TestTask();
            int process = System.Diagnostics.Process.GetCurrentProcess().Id;
            // Two changes are expected, one for register and one for unregister; waiting on the
            // countdown for up to five seconds lets the events arrive asynchronously.
            CountdownEvent changes = new CountdownEvent(2);
            bool registered = false;
            registry.RegistryChanged += delegate(object sender, ActiveTaskRegistryChangedArgs args)
            {
                // Records whether the registering event reported a count of one.
                if (args.Registered) registered = args.Count == 1;
                changes.Signal();
            };

            ITaskInstance instance = registry.Register(task, process);
            Assert.Same(instance, registry.Find(task.ID, process));
            // Instances are keyed by task id and process id together, so a different process id
            // finds nothing.
            Assert.Null(registry.Find(task.ID, process + 1));
            Assert.Equal(new ITask[] { task }, registry.RunningTasks);
            registry.Unregister(task, process);
            // After Unregister, a lookup by process id alone also finds nothing, and the count is
            // zero.
            Assert.Null(registry.Find(process));
            Assert.Equal(0, registry.Count);
            Assert.True(changes.Wait(5000));
            Assert.True(registered);
        }

        [Fact]
        public void RunningTasksLeaveOutInstancesWhoseProcessHasExited()
        {
            ActiveTaskRegistry registry = new ActiveTaskRegistry();
            ITask task = new TestTask();
            // The true command exits at once, so its id belongs to a dead process. RunningTasks
            // leaves that instance out and keeps only the current process's entry.
            using (System.Diagnostics.Process exited = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("true") { UseShellExecute = false }))
            {
                exited.WaitForExit();
                registry.Register(task, exited.Id);
            }
            registry.Register(task, System.Diagnostics.Process.GetCurrentProcess().Id);
            Assert.Equal(new ITask[] { task }, registry.RunningTasks);
        }

        [Fact]
        public void PrimaryWindowsOpenAtTheFrontAndSecondaryOnesAtTheEnd()
        {
            using (ShellMainFrame shell = Shell.Open())
            {
                // B is secondary and A is primary, so running B and then A puts A first. After
                // that first window is removed, running A again puts a new window at the front,
                // still ahead of B at the end.
                Shell.TaskBar(shell).ExecuteTask("B");
                Shell.TaskBar(shell).ExecuteTask("A");
                IContentWindow first = shell.ContentWindows.ItemAt(0);
                shell.ContentWindows.RemoveAt(0);
                Shell.TaskBar(shell).ExecuteTask("A");
                Assert.NotSame(first, shell.ContentWindows.ItemAt(0));
                Assert.Equal("A", shell.ContentWindows.TaskForWindowAt(0).ID);
                Assert.Equal("B", shell.ContentWindows.TaskForWindowAt(1).ID);
                Assert.Equal(TaskType.Secondary, shell.ContentWindows.TaskForWindowAt(1).TaskType);
            }
        }
    }
}
