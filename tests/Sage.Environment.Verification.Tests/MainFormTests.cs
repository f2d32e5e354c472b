/*
 * Drives the verifier's main window and its argument prompts under Mono's WinForms, in the shared
 * Verifier collection. Field reads private controls and engines by name. Pump runs the message
 * loop until a condition holds or 30 seconds pass. Answer polls every 100 ms for the first visible
 * form other than a given window and acts on it; this lets modal dialogs be answered while the
 * test is blocked in the call that opened them. The close-during-scan test runs the program in a
 * child C# shell with the CloseDuringScanWithYes driver so its end and exit code can be observed,
 * while the other tests run the window in this process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Sage.Environment.Verification.Internal;
using Sage.Environment.Verification.ObjectModel;
using Xunit;

namespace Sage.Environment.Verification.Tests
{
    /// <summary>
    /// Tests in the same xUnit collection do not run in parallel, so these do not overlap with
    /// SilentScanTests.
    /// </summary>
    [Collection("Verifier")]
    public class MainFormTests
    {
        /// <summary>
        /// Looks the field up on the owner's runtime type; a wrong name makes GetField return null,
        /// and the call then throws NullReferenceException.
        /// </summary>
        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        private static void Pump(Func<bool> done)
        {
            // The timeout is checked on each pass, and DoEvents keeps the window's events and
            // timers running while the test waits on the same thread.
            DateTime timeout = DateTime.Now.AddSeconds(30);
            while (!done())
            {
                Assert.True(DateTime.Now < timeout, "timed out");
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Once a dialog other than the main window shows, runs the answer on it (e.g. clicks a button).
        /// </summary>
        private static Timer Answer(Form mainWindow, Action<Form> answer)
        {
            Timer timer = new Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                // The timer stops before acting, so each Answer acts on one dialog only, the first
                // visible form that is not mainWindow.
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(form => form != mainWindow && form.Visible);
                if (dialog != null)
                {
                    timer.Stop();
                    answer(dialog);
                }
            };
            timer.Start();
            return timer;
        }

        /// <summary>
        /// Searches the control tree depth first; ampersands are removed, so a caption with a
        /// mnemonic such as "&amp;Save" matches "Save".
        /// </summary>
        private static void Click(Control parent, string text)
        {
            foreach (Control control in parent.Controls)
            {
                if (control is Button && control.Text.Replace("&", "") == text)
                {
                    ((Button)control).PerformClick();
                    return;
                }
                Click(control, text);
            }
        }

        [Fact]
        public void ScanThroughTheWindowFillsTheListAndStatusAndSavesTheResults()
        {
            // The verifier loads the configuration library by its name, which finds it once it is loaded.
            GC.KeepAlive(typeof(SystemCheckAssemblyCandidateProvider).Assembly);
            string file = null;
            try
            {
                using (MainForm form = new MainForm())
                {
                    form.Show();
                    DataGridView grid = Field<DataGridView>(form, "_dataGridView");
                    ToolStripStatusLabel status = Field<ToolStripStatusLabel>(form, "_progressToolStripStatusLabel");
                    // Before any scan the status reads READY, and every listed row is the built-in
                    // configuration check.
                    Assert.Equal("READY", status.Text);
                    Assert.NotEmpty(grid.Rows.Cast<DataGridViewRow>());
                    Assert.All(grid.Rows.Cast<DataGridViewRow>(), row => Assert.Equal("General System Configuration Check", row.Cells[1].Value));

                    // The scan runs on the engine's thread, and Pump keeps the UI thread
                    // processing until the status starts with COMPLETED.
                    Field<Button>(form, "_scanSystemButton").PerformClick();
                    Pump(() => status.Text.StartsWith("COMPLETED"));

                    // Under Mono each check fails (its child process cannot start).
                    Assert.Equal((int)ExitCode.ScanCompletedWithFailures, System.Environment.ExitCode);
                    // The first row's status cell holds the very Critical image object of the
                    // window's image manager.
                    Assert.Same(Field<ImageManager>(form, "_imageManager").Critical, grid.Rows[0].Cells[0].Value);
                    Assert.StartsWith("Scan failed", Field<Label>(form, "_summaryResultsTextLabel").Text);

                    SystemCheckEngine engine = Field<SystemCheckEngine>(form, "_systemCheckEngine");
                    // Rebuilds the file name that Program derives from the scan's end time, in the
                    // Personal folder, so the test can read the file and delete it afterwards.
                    file = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal),
                        Program.DefaultResultsFileName(engine.EndTime));
                    // The timer clicks Save in the dialog that the save button opens, and the
                    // using block disposes the timer once that click returns.
                    using (Answer(form, dialog => Click(dialog, "Save")))
                    {
                        Field<Button>(form, "_saveResultsButton").PerformClick();
                    }
                    Assert.Contains("<span class=\"failed\">Failed</span>", File.ReadAllText(file));
                }
            }
            finally
            {
                // Deleting the results file and resetting the process exit code keep this scan's
                // outcome out of later tests.
                if (file != null)
                {
                    File.Delete(file);
                }
                System.Environment.ExitCode = 0;
            }
        }

        /// <summary>
        /// Made in the verifier's process before its Main runs: once the window shows, clicks Scan and closes the
        /// window during the scan, answering Yes to the "Stop Scan" question.
        /// </summary>
        public class CloseDuringScanWithYes
        {
            /// <summary>
            /// Built by the child shell before ExecuteAssembly starts the verifier, so the timer
            /// ticks inside the verifier's own message loop once its window is visible.
            /// </summary>
            public CloseDuringScanWithYes()
            {
                Timer timer = new Timer();
                timer.Interval = 100;
                timer.Tick += delegate
                {
                    MainForm form = Application.OpenForms.OfType<MainForm>().FirstOrDefault(window => window.Visible);
                    if (form != null)
                    {
                        timer.Stop();
                        // Clicking Scan and then closing the window while the scan runs raises the
                        // Stop Scan question, which the Answer timer armed just before it answers
                        // with Yes.
                        Field<Button>(form, "_scanSystemButton").PerformClick();
                        Answer(form, dialog => Click(dialog, "Yes"));
                        form.Close();
                    }
                };
                timer.Start();
            }
        }

        [Fact]
        public void ClosingTheWindowDuringAScanWithYesEndsTheProgramAsAnIncompleteScan()
        {
            // The program runs in a child process (Mono's C# shell, with the driver above), so that it really ends.
            string bin = Path.GetDirectoryName(typeof(MainFormTests).Assembly.Location);
            // The shell evaluates System.Environment.ExitCode last and prints that value. In C#
            // source a nested class is written with '.', so the reflection name's '+' is replaced.
            ProcessStartInfo startInfo = new ProcessStartInfo("csharp", "-r:Sage.Environment.Verification.Tests.dll -e \"new " +
                typeof(CloseDuringScanWithYes).FullName.Replace('+', '.') + "(); " +
                "AppDomain.CurrentDomain.ExecuteAssembly(\\\"Sage.Environment.Verification.exe\\\"); System.Environment.ExitCode\"");
            startInfo.WorkingDirectory = bin;
            // MONO_PATH lets the shell resolve the test and verifier assemblies from the output
            // folder.
            startInfo.EnvironmentVariables["MONO_PATH"] = bin;
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardOutput = true;
            using (Process process = Process.Start(startInfo))
            {
                // Waits up to 30 seconds; a process still running after that is killed before the
                // assertion fails, so it does not outlive the test.
                bool ended = process.WaitForExit(30000);
                if (!ended)
                {
                    process.Kill();
                }
                Assert.True(ended, "the program did not end");
                // The only output expected is the printed exit code, here the number of
                // ExitCode.ScanIncomplete.
                Assert.Equal(((int)ExitCode.ScanIncomplete).ToString(), process.StandardOutput.ReadToEnd().Trim());
            }
        }

        [Fact]
        public void GuiArgumentProviderAnswersArgumentsAndPromptsOtherwise()
        {
            using (Form owner = new Form())
            {
                owner.Show();
                // An argument supplied as /p:Name=value is answered without opening a dialog.
                GuiArgumentProvider provider = new GuiArgumentProvider(owner, Array.AsReadOnly(new[] { "/p:Name=value" }));
                bool prompted = false;
                using (Answer(owner, dialog => { prompted = true; Click(dialog, "Cancel"); }))
                {
                    Assert.Equal("value", provider.GetStringArgument("Name", "c", "m", "l"));
                    Assert.False(prompted);
                    // A missing argument opens a prompt; cancelling it surfaces as
                    // ScanOperationCancelledException.
                    Assert.Throws<ScanOperationCancelledException>(() => provider.GetStringArgument("Other", "c", "m", "l"));
                    Assert.True(prompted);
                }
                // This time the answer types into the prompt's _textBox and clicks OK, so the
                // typed text becomes the argument's value.
                using (Answer(owner, dialog => { dialog.Controls.Find("_textBox", true)[0].Text = "typed"; Click(dialog, "OK"); }))
                {
                    Assert.Equal("typed", provider.GetStringArgument("Other", "c", "m", "l"));
                }
            }
        }

        /// <summary>
        /// An engine whose work asks for one argument through the worker's threaded provider, as a check does.
        /// </summary>
        private sealed class PromptingEngine : Engine
        {
            private readonly IArgumentProvider _argumentProvider;

            /// <summary>
            /// The work starts from the constructor, and DoThreadedWork asks for an argument that
            /// was never supplied, so the owner's prompt opens.
            /// </summary>
            public PromptingEngine(IArgumentProvider argumentProvider)
            {
                _argumentProvider = argumentProvider;
                StartEngineThread(null);
            }

            protected override void DoThreadedWork(object state)
            {
                // The request comes from the engine's worker thread, wrapped in
                // ThreadedArgumentProvider around the GUI provider.
                new ThreadedArgumentProvider(_argumentProvider).GetStringArgument("Other", "c", "m", "l");
            }

            protected override void OnEngineStop() { }
        }

        [Fact]
        public void CancellingAPromptStopsTheRunAsAborted()
        {
            using (Form owner = new Form())
            {
                owner.Show();
                // Armed before the engine exists, so the prompt is cancelled whenever it appears.
                using (Answer(owner, dialog => Click(dialog, "Cancel")))
                {
                    PromptingEngine engine = new PromptingEngine(new GuiArgumentProvider(owner));
                    // Pump lets the UI thread show the prompt the worker requests;
                    // WaitUntilStopped then ensures the stop condition is final before it is read.
                    Pump(() => !engine.IsRunning);
                    engine.WaitUntilStopped();
                    Assert.Equal(EngineStopCondition.Aborted, engine.EngineStopCondition);
                }
            }
        }

        [Fact]
        public void FixEngineStopIsReportedToTheWindowWithItsOwnError()
        {
            GC.KeepAlive(typeof(SystemCheckAssemblyCandidateProvider).Assembly);
            using (MainForm form = new MainForm())
            {
                form.Show();
                // A user-initiated fixer that needs no elevation and takes the single argument
                // A=1.
                ProblemFixerInfo fixer = new ProblemFixerInfo(typeof(TestCheckFactory), AutoFixBehavior.UserInitiated,
                    ElevationRequirement.NoElevationRequired, "/p:A=1");
                ProblemFixerEngine engine = new ProblemFixerEngine();
                // What the window's "fixproblem" link does (Mono's WebBrowser raises no link events).
                form.GetType().GetField("_problemFixerEngine", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form, engine);
                // Cleared so that the assertion below sees only the messages logged in this run.
                Program.ClearErrorLog();
                // OK answers the dialog the window shows for the error. Pump waits until the
                // window has cleared its _problemFixerEngine field, which marks the stop as
                // handled.
                using (Answer(form, dialog => Click(dialog, "OK")))
                {
                    engine.Start(new GuiArgumentProvider(form, fixer.Arguments), form, fixer);
                    Pump(() => Field<ProblemFixerEngine>(form, "_problemFixerEngine") == null);
                }

                // The fixer's child process cannot start under Mono: the engine stops with that error, which the window logs.
                Assert.Equal(EngineStopCondition.UnexpectedErrorOccurred, engine.EngineStopCondition);
                Assert.IsType<MissingMethodException>(engine.LastException);
                // The window's error log must contain the full text of the engine's last
                // exception.
                Assert.Contains(engine.LastException.ToString(), Program.ErrorLogMessages);
                // After the halt, the window shows the halted status line and enables Close again.
                Assert.Equal(Strings.StatusLine_OperationHalted, Field<ToolStripStatusLabel>(form, "_progressToolStripStatusLabel").Text);
                Assert.True(Field<Button>(form, "_closeButton").Enabled);
            }
        }
    }
}
