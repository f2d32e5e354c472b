/*
 * Runs the verifier as a silent child process in a private copy of its binaries and reads back the
 * exit code, the HTML results and the registry settings. It also tests the configuration check,
 * the HTML renderer and the argument provider directly in this process. The scan folder is made on
 * first use and holds a configuration naming this test assembly as the check assembly. It doubles
 * as HOME, so each scan's current-user registry lives inside it, and Dispose deletes it only if it
 * was made. Scan parses the result rows with a regular expression, and Settings reads the registry
 * through a second child process.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Sage.Environment.Verification.Internal;
using Sage.Environment.Verification.ObjectModel;
using Xunit;

namespace Sage.Environment.Verification.Tests
{
    [Collection("Verifier")]
    public class SilentScanTests : IDisposable
    {
        /// <summary>
        /// Lazy, so tests that never touch the folder, such as the configuration-check test, skip
        /// copying the binaries.
        /// </summary>
        private readonly Lazy<string> _scanFolder = new Lazy<string>(CreateScanFolder);

        public void Dispose()
        {
            if (_scanFolder.IsValueCreated)
            {
                Directory.Delete(_scanFolder.Value, true);
            }
        }

        /// <summary>
        /// The verifier with its libraries and this (check) assembly, which the configuration lists; it is also the
        /// scans' home folder, so that their current user's registry (Mono keeps it under HOME) is in it.
        /// </summary>
        private static string CreateScanFolder()
        {
            string bin = Path.GetDirectoryName(typeof(SilentScanTests).Assembly.Location);
            string folder = Path.Combine(Path.GetTempPath(), "ssv-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            foreach (string file in Directory.GetFiles(bin))
            {
                string name = Path.GetFileName(file);
                // Only files whose names start with Sage. or System. are copied, including the
                // verifier, its configuration and this test assembly; .pdb symbol files are
                // skipped.
                if ((name.StartsWith("Sage.") || name.StartsWith("System.")) && !name.EndsWith(".pdb"))
                {
                    File.Copy(file, Path.Combine(folder, name));
                }
            }
            // Names this test assembly as the one SystemCheckAssembly, so the scans find the
            // checks declared in it.
            File.WriteAllText(Path.Combine(folder, "SVConfiguration.xml"),
                "<SystemVerifierConfiguration><SystemCheckAssembly>Sage.Environment.Verification.Tests.dll</SystemCheckAssembly></SystemVerifierConfiguration>");
            return folder;
        }

        /// <summary>
        /// Runs a silent scan; returns the exit code and the result rows (title, status class) of the results file.
        /// </summary>
        private Tuple<int, List<Tuple<string, string>>, string> Scan(string arguments)
        {
            // A new name for each scan, so a results file left by an earlier scan in the same
            // folder is never read.
            string results = Path.Combine(_scanFolder.Value, Guid.NewGuid().ToString("N") + ".html");
            ProcessStartInfo startInfo = new ProcessStartInfo("mono",
                "Sage.Environment.Verification.exe /silent /results:\"" + results + "\" " + arguments);
            startInfo.WorkingDirectory = _scanFolder.Value;
            startInfo.EnvironmentVariables["HOME"] = _scanFolder.Value;
            startInfo.UseShellExecute = false;
            using (Process process = Process.Start(startInfo))
            {
                Assert.True(process.WaitForExit(60000));
                List<Tuple<string, string>> rows = new List<Tuple<string, string>>();
                // With no results file, html stays null and rows stays empty; this happens for a
                // scan that matches no check.
                string html = File.Exists(results) ? File.ReadAllText(results) : null;
                if (html != null)
                {
                    // Group 1 is the check title inside the row's link, and group 2 the span's
                    // class such as "failed"; a row with no span is recorded as "errorlog".
                    foreach (Match match in Regex.Matches(html, "<tr class=\"(?:result|errorlog)\"><td><a href=\"#\\w+\">(.*?)</a></td><td>(?:<span class=\"(\\w+)\">)?"))
                    {
                        rows.Add(Tuple.Create(match.Groups[1].Value, match.Groups[2].Success ? match.Groups[2].Value : "errorlog"));
                    }
                }
                // Item1 is the exit code, Item2 the rows in page order, and Item3 the raw HTML or
                // null.
                return Tuple.Create(process.ExitCode, rows, html);
            }
        }

        private static string[] Titles(Tuple<int, List<Tuple<string, string>>, string> scan)
        {
            return scan.Item2.Select(row => row.Item1).ToArray();
        }

        [Fact]
        public void ConfigurationCheckPassesAndReportsItsDetails()
        {
            SystemVerifierConfigurationCheck check = new SystemVerifierConfigurationCheck();
            // Runs the check in this process with a provider that holds no arguments.
            ISystemCheckResult result = check.Execute(new ArgumentProvider());

            Assert.Equal(SystemCheckResultCode.PassedCheck, result.ResultCode);
            Assert.Equal(typeof(SystemVerifierConfigurationCheck).FullName, result.SystemCheckId);
            string page = new HtmlRenderer(System.Drawing.SystemFonts.DialogFont).AdditionalInformationPage(result, true);
            Assert.Contains("<h3>General System Configuration Check</h3>", page);
            Assert.Contains("<td><b>Probing Mode</b></td><td>Configured</td>", page);
            Assert.Contains("<td><b>Execution Context</b></td><td>OnDemand</td>", page);
        }

        /// <summary>
        /// Several names are joined with ';' in one option, and the Tests\.A pattern escapes its
        /// dot.
        /// </summary>
        [Fact]
        public void IncludeExcludeAndContextSelectTheChecks()
        {
            // An include lists only matching checks; the Activate-only check is left out of the default context.
            Assert.Equal(new[] { "Any Context Check" }, Titles(Scan("/include:Tests\\.A")));
            // In the Activate context it runs; an exclude drops the built-in and the broken check.
            Assert.Equal(new[] { "Activate Only Check", "Any Context Check" },
                Titles(Scan("/context:activate /exclude:SystemVerifierConfigurationCheck;Broken")));
            // A check matched by an include is not tested against the excludes.
            Assert.Equal(new[] { "General System Configuration Check", "Any Context Check" },
                Titles(Scan("/include:Configuration;AnyContext /exclude:Check")));
        }

        [Fact]
        public void BothProbingModesFindTheCheckAssembly()
        {
            // The check assembly sits in the scan folder, which is both the working directory and
            // the home of SVConfiguration.xml, so both modes must find it.
            Assert.Equal(new[] { "Any Context Check" }, Titles(Scan("/probingmode:CurrentDirectoryOnly /include:AnyContext")));
            Assert.Equal(new[] { "Any Context Check" }, Titles(Scan("/probingmode:Configured /include:AnyContext")));
        }

        [Fact]
        public void SilentScanSetsTheExitCodeAndWritesTheResultsFile()
        {
            // A check run in the child process cannot start under Mono, so each check fails and says why.
            var failures = Scan("/include:Configuration;AnyContext");
            // Both included checks end as failed, and the page gives the unexpected-error text as
            // the reason.
            Assert.Equal((int)ExitCode.ScanCompletedWithFailures, failures.Item1);
            Assert.Equal(new[] { "failed", "failed" }, failures.Item2.Select(row => row.Item2).ToArray());
            Assert.Contains("The check stopped with an unexpected error.", failures.Item3);

            var noChecks = Scan("/include:NoSuchCheck");
            // With no matching check the exit code is 0 and no results file is written.
            Assert.Equal(0, noChecks.Item1);
            Assert.Null(noChecks.Item3);

            // A check whose failure result throws stops the engine: the rows end with the error log.
            var stopped = Scan("/include:Broken");
            // The last row is the error log entry, and the page carries the broken check's own
            // message.
            Assert.Equal((int)ExitCode.UnexpectedError, stopped.Item1);
            Assert.Equal(Tuple.Create("Unexpected Execution Conditions Encountered", "errorlog"), stopped.Item2.Last());
            Assert.Contains("broken result", stopped.Item3);
        }

        [Fact]
        public void InitializeContextClearsThenStoresTheVersionSetting()
        {
            // Initialize with no checks succeeds, so 7.1 is stored under both Initialize and
            // Activate, as the next assertion shows.
            Assert.Equal(0, Scan("/context:Initialize /version:7.1 /include:NoSuchCheck").Item1);
            Assert.Equal(new[] { "7.1", "7.1" }, Settings());
            // A scan with failures clears the Initialize setting and stores nothing.
            Assert.Equal(1, Scan("/context:Initialize /version:7.2 /include:AnyContext").Item1);
            // After the failing 7.2 scan, Initialize reads empty while Activate keeps 7.1.
            Assert.Equal(new[] { "", "7.1" }, Settings());
        }

        /// <summary>
        /// The Initialize and Activate values in the scans' current user registry, as Mono's C# shell reads them there.
        /// </summary>
        private string[] Settings()
        {
            ProcessStartInfo startInfo = new ProcessStartInfo("csharp");
            startInfo.EnvironmentVariables["HOME"] = _scanFolder.Value;
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardInput = true;
            startInfo.RedirectStandardOutput = true;
            using (Process process = Process.Start(startInfo))
            {
                // The statements go to the shell's standard input, and closing it lets the shell
                // finish.
                process.StandardInput.WriteLine("var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@\"" + SVRegistry.RegistryKey + "\");");
                process.StandardInput.WriteLine("Console.WriteLine(key.GetValue(\"Initialize\") + \"|\" + key.GetValue(\"Activate\"));");
                process.StandardInput.Close();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // Concatenating a missing value yields an empty string, so output such as "|7.1"
                // splits into "" and "7.1".
                return output.Trim().Split('|');
            }
        }

        /// <summary>The result of a check that could not tell whether the system passes.</summary>
        private sealed class SoftErrorResult : ISystemCheckResult
        {
            /// <summary>
            /// A result with a soft-error code, no failure info and no detail items.
            /// </summary>
            public string SystemCheckId { get { return "soft"; } }
            public string SystemCheckTitle { get { return "Broken Check"; } }
            public SystemCheckResultCode ResultCode { get { return SystemCheckResultCode.SoftErrorEncountered; } }
            public string ResultSummaryDescription { get { return "could not tell"; } }
            public SystemCheckFailureInfo FailureInfo { get { return null; } }
            public ReadOnlyCollection<IDetailsItem> DetailItems { get { return new List<IDetailsItem>().AsReadOnly(); } }
        }

        [Fact]
        public void ResultRowsFollowTheResults()
        {
            AnyContextCheck passing = new AnyContextCheck();
            ActivateOnlyCheck failing = new ActivateOnlyCheck();
            // All four checks share the id "a"; notRun gets no state update and so keeps its
            // initial state.
            SystemCheckInfo passed = new SystemCheckInfo("a", passing, ExecutionTier.Tier1);
            SystemCheckInfo softError = new SystemCheckInfo("a", new BrokenCheck(), ExecutionTier.Tier1);
            SystemCheckInfo notRun = new SystemCheckInfo("a", new SystemVerifierConfigurationCheck(), ExecutionTier.Tier1);
            SystemCheckInfo failed = new SystemCheckInfo("a", failing, ExecutionTier.Tier1);
            passed.UpdateState(new SystemCheckStateUpdateEventArgs(0, SystemCheckState.CheckFinished,
                SystemCheckResult.CreatePassResult(passing, "all good")));
            softError.UpdateState(new SystemCheckStateUpdateEventArgs(1, SystemCheckState.CheckFinished, new SoftErrorResult()));
            failed.UpdateState(new SystemCheckStateUpdateEventArgs(3, SystemCheckState.CheckFinished,
                SystemCheckResult.CreateFailResult(failing, "bad", Array.AsReadOnly(new[] { "detail line" }), new SystemCheckFailureInfo("do this"))));
            // The subfolder r does not exist yet, and reading the file afterwards shows that
            // saving puts it there.
            string file = Path.Combine(_scanFolder.Value, "r", "r.html");

            // Cleared so the page holds only the error log of this render.
            Program.ClearErrorLog();
            new HtmlRenderer(System.Drawing.SystemFonts.DialogFont).SaveResultsToFile(file, DateTime.Now,
                Array.AsReadOnly(new[] { passed, softError, notRun, failed }));

            // A soft error and a check that has not run keep their own status and message.
            string html = File.ReadAllText(file);
            // [^$]* matches any run of characters other than '$', so the four rows must appear in
            // exactly this order with these statuses.
            Assert.Matches("Any Context Check</a></td><td><span class=\"succeeded\">Succeeded</span>[^$]*" +
                "Broken Check</a></td><td><span class=\"failed\">Failed without error</span>[^$]*" +
                "General System Configuration Check</a></td><td>Not Run</td>[^$]*Activate Only Check</a></td><td><span class=\"failed\">Failed", html);
            Assert.Contains("<td>could not tell</td>", html);
            // The summary "bad" appears in a single cell only.
            Assert.Single(Regex.Matches(html, "<td>bad</td>").Cast<Match>());
            Assert.Contains("<td>do this</td>", html);
            Assert.Contains("<pre>detail line</pre>", html);
            // The page body must contain no opening brace.
            Assert.DoesNotContain("{", html.Substring(html.IndexOf("<body>")));
        }

        [Fact]
        public void ArgumentProviderAnswersArgumentsAndThrowsForAMissingOne()
        {
            // Quoted values lose their quotes and keep any later '=', e.g. Path="C:\a=b" yields
            // C:\a=b. Names match regardless of case, and a choice is returned as it is written in
            // the choices list.
            ArgumentProvider provider = new ArgumentProvider(Array.AsReadOnly(new[] { "/p:Path=\"C:\\a=b\"", "/p:Mode=yes" }));
            Assert.Equal("C:\\a=b", provider.GetStringArgument("path", "c", "m", "l"));
            Assert.Equal("Yes", provider.GetChoiceArgument("Mode", "c", "m", "l", new[] { "Yes", "No" }));
            Assert.Throws<ArgumentNotProvidedException>(() => provider.GetStringArgument("Missing", "c", "m", "l"));
            // A value that is not among the choices counts as not provided.
            Assert.Throws<ArgumentNotProvidedException>(() => provider.GetChoiceArgument("Mode", "c", "m", "l", new[] { "On", "Off" }));

            // Supplemental arguments answer like the originals until the same list is removed
            // again.
            provider.AddSupplementalArguments(Array.AsReadOnly(new[] { "/p:Missing=1" }));
            Assert.Equal("1", provider.GetStringArgument("Missing", "c", "m", "l"));
            provider.RemoveSupplementalArguments(Array.AsReadOnly(new[] { "/p:Missing=1" }));
            Assert.Throws<ArgumentNotProvidedException>(() => provider.GetStringArgument("Missing", "c", "m", "l"));
        }
    }
}
