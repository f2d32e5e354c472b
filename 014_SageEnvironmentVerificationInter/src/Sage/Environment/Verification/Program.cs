/*
 * Runs a system verification scan in a mode chosen from the process command line: a remote check
 * or remote fix for a session, an unattended silent scan, or the interactive main form. A mode
 * gets assembly candidates from GetSystemCheckAssemblyCandidates, and
 * LoadSystemChecksFromCandidates loads their checks, filters each through SystemCheckExcluded and
 * sorts them into the shared _systemChecks list. Command-line properties parse once and cache in
 * static fields; RemoteCheck and RemoteFix also set the session and target ids, so they must be
 * read before SessionId. Errors go to an in-memory list and the event log; the exit code records
 * how the scan ended.
 */
namespace Sage.Environment.Verification {
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Globalization;
    using System.Security.Principal;
    using System.Security.Cryptography;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Reflection;
    using System.Collections.ObjectModel;
    using System.Runtime.Remoting;
    using Sage.Environment.Verification.Internal;
    using Sage.Environment.Verification.ObjectModel;
    using SystemCheckInfo = Internal.SystemCheckInfo;
    using SystemCheckInfoComparer = Internal.SystemCheckInfoComparer;

    public static class Program {
        /// <summary>
        /// The switch's state comes from the application configuration file under this name;
        /// ConditionalTrace writes only while it is enabled.
        /// </summary>
        private static BooleanSwitch _traceOutputEnabledBooleanSwitch = new BooleanSwitch(
            "TraceOutputEnabled",
            "Switch to enable trace output"
            );

        /// <summary>
        /// Both loader methods append to this list and never clear it, so a second load adds to the
        /// checks already present before the whole list is sorted again.
        /// </summary>
        private static List<SystemCheckInfo> _systemChecks = new List<SystemCheckInfo>();            // Loaded SystemChecks
        private static List<string> _errorLog = new List<string>();
        private static List<string> _exclusionTypeExpressions;
        private static List<string> _inclusionTypeExpressions;
        /// <summary>
        /// Set as a side effect of the first read of RemoteCheck or RemoteFix, whichever finds its
        /// argument; it stays null until then.
        /// </summary>
        private static string _sessionId;
        /// <summary>
        /// The nullable fields act as parse-once caches: null means the command line has not been
        /// examined yet for that setting.
        /// </summary>
        private static bool? _remoteCheck;
        private static bool? _remoteFix; 
        private static ExecutionContext? _executionContext;
        private static ProbingMode? _probingMode;
        private static string _idOfSystemCheckToRemotelyExecute;
        private static string _idOfProblemFixToRemotelyExecute;

        [STAThread]
        static void Main(string[] arguments) {

            // Writes the raw command line and both argument arrays to the trace;
            // GetCommandLineArgs includes the executable path as its first item, while arguments
            // does not.
            ConditionalTrace(Environment.CommandLine);
            foreach (string argument in Environment.GetCommandLineArgs()) {
                ConditionalTrace(argument);
            }
            foreach (string argument in arguments) {
                ConditionalTrace(argument);
            }
            // Preset so that any path that never sets the exit code, including an exception
            // escaping before one is chosen, reports an incomplete scan.
            Environment.ExitCode = Convert.ToInt32(ExitCode.ScanIncomplete, CultureInfo.InvariantCulture);
            try {
                DoMain(arguments);
            }
            catch (Exception ex) {
                // Overrides the preset exit code; the exception goes to both the error list and
                // the Application event log through WriteErrorLogException.
                Environment.ExitCode = Convert.ToInt32(ExitCode.UnexpectedError, CultureInfo.InvariantCulture);
                WriteErrorLogException(ex);
            }
        }

        private static void DoMain(string[] arguments) {
            // Both calls must run before any window is created, so they come first.
            System.Windows.Forms.Application.EnableVisualStyles();
            System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);

            string version = string.Empty;

            // Takes everything after the first colon, so /version:2.1 yields 2.1; without the
            // argument version stays empty, and that empty value is what gets stored later.
            int index = Array.FindIndex(Environment.GetCommandLineArgs(), delegate(string argument) {
                    return argument.StartsWith("/version:", StringComparison.InvariantCultureIgnoreCase);
            });
            if (index != -1) {
                version = Environment.GetCommandLineArgs()[index].ToString();
                version = version.Substring(version.IndexOf(":") + 1);
            }

            // ExecutionContext is a flag set, so Initialize is detected even when combined with
            // other context flags, and both Initialize and Activate can be true together.
            bool initializeOnly = ((ExecutionContext & ExecutionContext.Initialize) == ExecutionContext.Initialize);
            // Clearing the stored setting first means a crash or reboot mid-scan leaves it empty,
            // so the next run repeats the scan.
            if (initializeOnly) {
                // delete all initialize-related settings, since only one set of initialize settings can be stored at at time!!
                SVRegistry.PutSSVSettings(ExecutionContext.Initialize, "");
            }

            bool activateOnly = ((ExecutionContext & ExecutionContext.Activate) == ExecutionContext.Activate);
            if (activateOnly) {
                // delete all activate-related settings, since only one set of activate settings can be stored at at time!!
                SVRegistry.PutSSVSettings(ExecutionContext.Activate, "");
            }

            // The order matters: RemoteCheck is read first and fills _sessionId, and RemoteFix is
            // examined only when no /remoteCheck: argument gave a non-empty session.
            if (RemoteCheck) {
                ConditionalTrace("RemoteCheck");
                ReadOnlyCollection<string> systemCheckAssemblyCandidates =
                    GetSystemCheckAssemblyCandidates(ProbingMode);

                LoadSystemChecksFromCandidates(systemCheckAssemblyCandidates);
                ReadOnlyCollection<SystemCheckInfo> systemChecks = SystemChecks;
                RemoteHost remoteHost = new RemoteHost(SessionId);
                // In this mode SystemCheckExcluded keeps only checks whose Id equals the /id:
                // value, ignoring case. If one of them loaded, it sits at index 0; if none did,
                // this index throws and Main reports UnexpectedError.
                remoteHost.ExecuteSystemCheck(systemChecks[0].SystemCheck);
            }
            else if (RemoteFix) { 
                ConditionalTrace("RemoteFix");
                ReadOnlyCollection<string> systemCheckAssemblyCandidates =
                    GetSystemCheckAssemblyCandidates(ProbingMode);

                LoadSystemChecksFromCandidates(systemCheckAssemblyCandidates);
                ReadOnlyCollection<SystemCheckInfo> systemChecks = SystemChecks;
                RemoteHost remoteHost = new RemoteHost(SessionId);
                // SystemCheckExcluded excludes every check in remote-fix mode, so the loaded list
                // stays empty; the fix is found by the /id: value alone.
                remoteHost.ExecuteProblemFixer(_idOfProblemFixToRemotelyExecute);
            }
            else if (Silent) {
                ConditionalTrace("Silent");
                ReadOnlyCollection<string> systemCheckAssemblyCandidates =
                    GetSystemCheckAssemblyCandidates(ProbingMode);

                LoadSystemChecksFromCandidates(systemCheckAssemblyCandidates);
                ReadOnlyCollection<SystemCheckInfo> systemChecks = SystemChecks;

                ProgressForm progressForm = null;
                SystemCheckEngine engine = new SystemCheckEngine();
                // With /showProgress the form receives the engine and the checks, and
                // Application.Run blocks until the form closes.
                if (ShowProgressInSilentMode) {
                    progressForm = new ProgressForm();
                    progressForm.Text = "Performing System Verification";
                    progressForm.UseWaitCursor = true;
                    progressForm.ShowProgress(true);
                    
                    progressForm.SystemCheckEngine = engine;
                    progressForm.SystemCheckInfo = systemChecks;

                    System.Windows.Forms.Application.Run(progressForm);
                }
                else {

                    // The Global prefix makes this named mutex visible across all sessions on the
                    // machine, so only one silent scan without progress runs at a time.
                    System.Threading.Mutex mutex = new System.Threading.Mutex(false, "Global\\SSVMutex");
                    SilentModeEngineEventsSubscriber silentModeEngineEventsSubscriber = new SilentModeEngineEventsSubscriber(systemChecks);
                    
                    // Blocks with no timeout until any other silent scan has released the mutex. A
                    // scan that ended without releasing it leaves it abandoned; the wait takes it all
                    // the same.
                    try {
                        mutex.WaitOne();
                    }
                    catch (System.Threading.AbandonedMutexException) {
                    }

                    try {
                        // Start receives the silent-mode subscriber for engine events, and
                        // WaitUntilStopped blocks until the engine ends; the finally block
                        // releases the mutex even if either call throws.
                        engine.Start(new ArgumentProvider(), silentModeEngineEventsSubscriber, systemChecks);

                        engine.WaitUntilStopped();
                    }
                    finally {
                        mutex.ReleaseMutex();
                        mutex.Close();
                    }
                }

                HtmlRenderer htmlRenderer = new HtmlRenderer(System.Drawing.SystemFonts.DialogFont);
                // The results file path is /results: when given, else a name built from the
                // engine's end time in the user's documents folder.
                string resultsFilePath = SilentResultsFilePath(engine.EndTime);
                switch (engine.EngineStopCondition) {
                    case EngineStopCondition.CompletedNormally: {
                            // Failures set ScanCompletedWithFailures. Soft errors alone still save
                            // the results file but leave the exit code at ScanIncomplete, which
                            // also blocks storing settings below.
                            if ((engine.FailureCount > 0) || (engine.SoftErrorCount > 0)) {
                                if (engine.FailureCount > 0) {
                                    // denote that scan completed WITH failures
                                    Environment.ExitCode = Convert.ToInt32(ExitCode.ScanCompletedWithFailures, CultureInfo.InvariantCulture);
                                }

                                //  save the results to file.
                                htmlRenderer.SaveResultsToFile(
                                    resultsFilePath,
                                    engine.EndTime,
                                    systemChecks);

                                if (ShowGuiOnFailure) {
                                    // conditionaly hide the progress form from earlier and then start the main form showing the results
                                    if (progressForm != null) { 
                                        progressForm.Hide();
                                        progressForm.Close();        // Close, dispose, or both as we are done with the progress form.
                                        progressForm.Dispose();
                                    }
                                    System.Windows.Forms.Application.Run(new MainForm(engine, systemChecks, (progressForm != null)));
                                }

                            } else {
                                // denote that scan completed WITHOUT failures
                                Environment.ExitCode = Convert.ToInt32(ExitCode.ScanCompletedWithNoFailures, CultureInfo.InvariantCulture);
                            }
                        }
                        break;

                    // Any stop condition other than the two handled here leaves the exit code
                    // unchanged and saves no results file.
                    case EngineStopCondition.UnexpectedErrorOccurred: {
                            // unexpected error.
                            Environment.ExitCode = Convert.ToInt32(ExitCode.UnexpectedError, CultureInfo.InvariantCulture);
                            WriteErrorLogMessage(
                                string.Format(CultureInfo.CurrentCulture, "Unexpected engine stop condition encountered during operation: {0}",
                                    engine.EngineStopCondition.ToString()));
                            WriteErrorLogException(engine.LastException);

                            //  save the results to file.
                            htmlRenderer.SaveResultsToFile(
                                resultsFilePath,
                                engine.EndTime,
                                systemChecks);
                        }
                        break;
                }
            }
            else { 
                // start the main form (running the whole gamut)
                System.Windows.Forms.Application.Run(new MainForm());
            }

            // store the settings only when the scan completed successfully.
            // let the setting fail if scan did not complete to allow for retry in case of crash, reboot etc.
            if (initializeOnly && (Environment.ExitCode == Convert.ToInt32(ExitCode.ScanCompletedWithNoFailures, CultureInfo.InvariantCulture))) {
                SVRegistry.PutSSVSettings(ExecutionContext.Initialize, version);
                SVRegistry.PutSSVSettings(ExecutionContext.Activate, version);
            } else if (activateOnly && (Environment.ExitCode == Convert.ToInt32(ExitCode.ScanCompletedWithNoFailures, CultureInfo.InvariantCulture))) {
                SVRegistry.PutSSVSettings(ExecutionContext.Activate, version);
            }
        }

        internal static ReadOnlyCollection<SystemCheckInfo> SystemChecks {
            get {
                // AsReadOnly wraps the live list rather than copying it, so later loads and sorts
                // show through collections already handed out.
                return _systemChecks.AsReadOnly();
            }
        }

        /// <summary>
        /// Builds the list in four steps: the built-in configuration check, then the checks from
        /// each candidate's factories, then a sort, then order indexes that follow the sorted
        /// positions.
        /// </summary>
        internal static void LoadSystemChecksFromCandidates(ReadOnlyCollection<string> systemCheckAssemblyCandidates) {
            try {
                {
                    // add SSV system check as a hard-coded value.
                    ISystemCheck systemVerifierSystemCheck = new SystemVerifierConfigurationCheck();
                    // The built-in check passes through the same exclusion rules as loaded checks
                    // and is tagged with this executable's path and Tier1.
                    if (!SystemCheckExcluded(systemVerifierSystemCheck)) {
                        SystemCheckInfo ssvSystemCheckInfo = CreateSystemCheckInfo(
                            Assembly.GetExecutingAssembly().Location,
                            systemVerifierSystemCheck,
                            ExecutionTier.Tier1);
                        _systemChecks.Add(ssvSystemCheckInfo);
                    }
                }
                // Each candidate has its own try, so one bad assembly is logged or skipped while
                // the remaining candidates still load.
                foreach (string systemCheckAssemblyCandidate in systemCheckAssemblyCandidates) {
                    try {
                        Assembly systemCheckAssembly = null;
                        // An existing file path is loaded with LoadFile, and any other text is
                        // treated as an assembly display name for Assembly.Load.
                        if (File.Exists(systemCheckAssemblyCandidate)) {
                            systemCheckAssembly = Assembly.LoadFile(systemCheckAssemblyCandidate);
                        }
                        else {
                            systemCheckAssembly = Assembly.Load(systemCheckAssemblyCandidate);
                        }
                        if (systemCheckAssembly != null) {
                            // use custom attributes to find the SystemCheck factory type
                            foreach (System.Attribute customAttribute in systemCheckAssembly.GetCustomAttributes(typeof(SystemCheckAssemblyAttribute), true)) {
                                SystemCheckAssemblyAttribute systemCheckAssemblyAttribute =
                                    customAttribute as SystemCheckAssemblyAttribute;
                                // The type is created by full name within the same assembly; a
                                // type that is not an ISystemCheckFactory becomes null through the
                                // as cast, and the throw below sends it to the per-candidate log.
                                ISystemCheckFactory systemCheckFactory =
                                    systemCheckAssembly.CreateInstance(systemCheckAssemblyAttribute.SystemCheckFactoryType.FullName) as ISystemCheckFactory;
                                if (systemCheckFactory == null) {
                                    throw new NullReferenceException("Assembly.CreateInstance returned a NULL SystemCheckFactory object.");
                                }
                                // Each check is filtered before it is wrapped, so excluded checks
                                // never enter the list or receive an order index.
                                ReadOnlyCollection<ISystemCheck> systemChecks = systemCheckFactory.CreateSystemChecks();
                                foreach (ISystemCheck systemCheck in systemChecks) {
                                    if (!SystemCheckExcluded(systemCheck)) {
                                        SystemCheckInfo systemCheckInfo = CreateSystemCheckInfo(
                                            systemCheckAssemblyCandidate,
                                            systemCheck,
                                            systemCheckAssemblyAttribute.ExecutionTier);
                                        _systemChecks.Add(systemCheckInfo);
                                    }
                                }
                            }
                        }
                    }
                    catch (BadImageFormatException) {
                        // ignore non-CLR DLLs
                    }
                    catch (Exception ex) {
                        WriteErrorLogException(ex);
                    }
                }
            }
            catch (Exception ex) {
                // The outer handler catches failures outside the per-candidate handler, such as
                // creating the built-in check; the sort and indexing below still run on whatever
                // loaded.
                WriteErrorLogException(ex);
            }
            // The comparer is given ascending order and decides the relative order of checks; that
            // order becomes their execution position.
            _systemChecks.Sort(new SystemCheckInfoComparer(System.Windows.Forms.SortOrder.Ascending));

            // assign the order index
            for (ushort i = 0; i < _systemChecks.Count; i++) {
                _systemChecks[i].OrderIndex = i;
            }
        }

        /// <summary>
        /// Loads checks named directly by assembly and type, with no factory and without passing
        /// them through SystemCheckExcluded.
        /// </summary>
        internal static void LoadSystemChecksFromActivationInfo(ReadOnlyCollection<ActivationInfo> activationInfo) {
            // A failure on one entry is logged and the loop continues with the next entry.
            foreach (ActivationInfo ai in activationInfo) {
                try {
                    Assembly systemCheckAssembly = null;
                    if (File.Exists(ai.AssemblyPathOrFullName)) {
                        systemCheckAssembly = Assembly.LoadFile(ai.AssemblyPathOrFullName);
                    }
                    else {
                        systemCheckAssembly = Assembly.Load(ai.AssemblyPathOrFullName);
                    }
                    if (systemCheckAssembly != null) {
                        // use custom attributes to find the SystemCheck execution tier
                        foreach (System.Attribute customAttribute in systemCheckAssembly.GetCustomAttributes(typeof(SystemCheckAssemblyAttribute), true)) {
                            SystemCheckAssemblyAttribute systemCheckAssemblyAttribute =
                                customAttribute as SystemCheckAssemblyAttribute;
                            // Creates one check per SystemCheckAssemblyAttribute on the assembly,
                            // each time of the same named type, so an assembly with two such
                            // attributes adds the type twice with different tiers. A type name
                            // that GetType cannot find makes CreateInstance throw, and the entry
                            // is logged.
                            ISystemCheck systemCheck = Activator.CreateInstance(systemCheckAssembly.GetType(ai.TypeFullName)) as ObjectModel.SystemCheck;
                            SystemCheckInfo systemCheckInfo = CreateSystemCheckInfo(
                                ai.AssemblyPathOrFullName,
                                systemCheck,
                                systemCheckAssemblyAttribute.ExecutionTier);
                            _systemChecks.Add(systemCheckInfo);
                        }
                    }
                }
                catch (Exception ex) {
                    WriteErrorLogException(ex);
                }
            }
            _systemChecks.Sort(new SystemCheckInfoComparer(System.Windows.Forms.SortOrder.Ascending));

            // assign the order index
            for (ushort i = 0; i < _systemChecks.Count; i++) {
                _systemChecks[i].OrderIndex = i;
            }
        }

        /// <summary>
        /// Any probing mode other than the two handled here returns null, which makes the later
        /// loop over candidates throw.
        /// </summary>
        internal static ReadOnlyCollection<string> GetSystemCheckAssemblyCandidates(ProbingMode probingMode) {
            ConditionalTrace(string.Format("GetSystemCheckAssemblyCandidates({0})", probingMode.ToString()));
            ReadOnlyCollection<string> systemCheckAssemblyCandidates = null;
            switch (probingMode) {
                case ProbingMode.CurrentDirectoryOnly: {
                        // Lists only the files matching Constants.DllFileSpec in the executable's
                        // own folder; subfolders are not searched.
                        string ssvDirectory = Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName;
                        systemCheckAssemblyCandidates = Array.AsReadOnly<string>(Directory.GetFiles(ssvDirectory, Constants.DllFileSpec, SearchOption.TopDirectoryOnly));
                    }
                    break;

                case ProbingMode.Configured: {
                        // Loads a separate configuration assembly by full name and asks a provider
                        // type inside it for the candidate list; any failure here propagates to
                        // the caller.
                        Assembly configurationAssembly = Assembly.Load(Sage.LinkedSourceCodeFiles.LibraryConstants.LibraryAssemblyFullName("Sage.LS1.Core.SVConfiguration"));
                        IAssemblyCandidateProvider systemCheckAssemblyCandidateProvider = (IAssemblyCandidateProvider)
                            configurationAssembly.CreateInstance("Sage.Environment.Verification.SystemCheckAssemblyCandidateProvider");
                        systemCheckAssemblyCandidates = systemCheckAssemblyCandidateProvider.GetAssemblyCandidates();
                    }
                    break;
            }
            return systemCheckAssemblyCandidates;
        }

        /// <summary>
        /// Builds a text key from the context and filters, then returns its MD5 digest as Base64.
        /// Context OnDemand with include A and no exclusions gives OnDemand;i:A; before hashing.
        /// </summary>
        internal static string GetMD5HashForContext(
            ExecutionContext executionContext,
            ReadOnlyCollection<string> includeSpecifications,
            ReadOnlyCollection<string> excludeSpecifications) {
            string contextMD5Hash = string.Empty;

            StringBuilder stringBuilder = new StringBuilder();

            // append the current execution context
            stringBuilder.AppendFormat("{0};", executionContext.ToString());

            // append the current include specifications
            foreach (string includeSpecification in includeSpecifications) {
                // The i: and e: prefixes keep an include and an exclude with the same pattern from
                // producing the same text.
                stringBuilder.AppendFormat("i:{0};", includeSpecification);
            }

            // append the current exclude specifications
            foreach (string excludeSpecification in excludeSpecifications) {
                stringBuilder.AppendFormat("e:{0};", excludeSpecification);
            }

            // hash the contents of "stringBuilder"
            using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider()) {
                // ASCII encoding turns non-ASCII characters into question marks, so filters that
                // differ only in such characters give the same hash.
                contextMD5Hash = Convert.ToBase64String(
                    md5.ComputeHash(
                    Encoding.ASCII.GetBytes(stringBuilder.ToString())));
            }
            return contextMD5Hash;
        }

        /// <summary>
        /// For each candidate appends its name and, when the file exists, a separator plus its
        /// creation time as a DateTime.ToBinary number, ending with a semicolon. An assembly name
        /// that is not a file contributes its name only.
        /// </summary>
        internal static string GetMD5HashForAssemblyCandidates(ReadOnlyCollection<string> fileNames) {
            string assemblyCandidatesMD5Hash = string.Empty;

            StringBuilder stringBuilder = new StringBuilder();

            // append the list of file names 
            foreach (string fileName in fileNames) {
                stringBuilder.Append(fileName);

                // Adding the creation time changes the hash when a file is replaced at the same
                // path, while the list of names stays the same.
                if (File.Exists(fileName)) {
                    // append the file's creation date and time
                    stringBuilder.AppendFormat("|{0}", File.GetCreationTimeUtc(fileName).ToBinary().ToString());
                }
                stringBuilder.Append(";");
            }

            // hash the contents of "stringBuilder"
            using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider()) {
                assemblyCandidatesMD5Hash = Convert.ToBase64String(
                    md5.ComputeHash(
                    Encoding.ASCII.GetBytes(stringBuilder.ToString())));
            }
            return assemblyCandidatesMD5Hash;
        }

        /// <summary>
        /// Formats the end time with an invariant culture so the file name does not vary with
        /// regional settings.
        /// </summary>
        internal static string DefaultResultsFileName(DateTime endTime) {
            return string.Format(CultureInfo.InvariantCulture, Strings.ResultsFile_FilenameFormat,
                endTime.ToString(Strings.ResultsFile_DateTimeFormat, CultureInfo.InvariantCulture));
        }

        internal static void ClearErrorLog() {
            _errorLog.Clear();
        }

        internal static void ConditionalTrace(string value) {
            // WriteLineIf evaluates the switch on each call, so this costs nothing but the string
            // building when tracing is off.
            Trace.WriteLineIf(TraceOutputEnabled, value);
        }
        internal static bool TraceOutputEnabled {
            get {
                return _traceOutputEnabledBooleanSwitch.Enabled;
            }
        }
        /// <summary>
        /// Each message is kept in the in-memory list for ErrorLogMessages and also written as an
        /// Error entry to the Windows Application event log.
        /// </summary>
        internal static void WriteErrorLogMessage(string message) {
            _errorLog.Add(message);
            // Writing under this event source can throw if the source cannot be used, and such an
            // exception propagates to the caller.
            using (EventLog eventLog = new EventLog("Application", ".", "Application Error")) {
                eventLog.WriteEntry(
                    string.Format(CultureInfo.CurrentCulture, "DalsaLio encountered a problem:\n\n{0}", message),
                    EventLogEntryType.Error);
            }
        }
        /// <summary>
        /// Writes the full ToString text, including stack trace and inner exceptions, and a fixed
        /// message when the exception is null.
        /// </summary>
        internal static void WriteErrorLogException(Exception ex) {
            if (ex != null) {
                WriteErrorLogMessage(ex.ToString());
            }
            else {
                WriteErrorLogMessage("Null exception object encountered.");
            }
        }
        internal static ReadOnlyCollection<string> ErrorLogMessages {
            get {
                return _errorLog.AsReadOnly();
            }
        }
        /// <summary>
        /// Defaults to Configured and overrides it from /probingmode:, with surrounding double
        /// quotes trimmed.
        /// </summary>
        internal static ProbingMode ProbingMode {
            get {
                if (!_probingMode.HasValue) {
                    _probingMode = Internal.ProbingMode.Configured;
                    int index = Array.FindIndex(Environment.GetCommandLineArgs(), delegate(string argument) {
                        return argument.StartsWith("/probingmode:", StringComparison.InvariantCultureIgnoreCase);
                    });
                    if (index != -1) {
                        string arg = Environment.GetCommandLineArgs()[index];
                        // This parse is case-sensitive and uncaught, so an unknown name reaches
                        // Main and sets UnexpectedError; the cache already holds Configured by
                        // then, so a later read returns Configured.
                        _probingMode = (ProbingMode)Enum.Parse(
                            typeof(ProbingMode),
                            arg.Substring(arg.IndexOf(':') + 1).Trim(new char[] { '\"' }));
                    }
                }
                return (ProbingMode)_probingMode;
            }
        }
        internal static bool Elevate {
            get {
                // These flag properties rescan the command line on every read and match the whole
                // argument exactly, ignoring case.
                return (Array.FindIndex(Environment.GetCommandLineArgs(), delegate(string argument) {
                    return argument.Equals("/elevate", StringComparison.InvariantCultureIgnoreCase);
                }) != -1);
            }
        }
        internal static bool DisableAutoFix {
            get {
                return (Array.FindIndex(Environment.GetCommandLineArgs(), delegate(string argument) {
                    return argument.Equals("/disableAutoFix", StringComparison.InvariantCultureIgnoreCase);
                }) != -1);
            }
        }
        internal static bool Silent {
            get {
                return (Array.FindIndex(Environment.GetCommandLineArgs(), delegate(string argument) {
                    return argument.Equals("/silent", StringComparison.InvariantCultureIgnoreCase);
                }) != -1);
            }
        }
        internal static bool ShowGuiOnFailure {
            get {
                return (Array.FindIndex(Environment.GetCommandLineArgs(), delegate(string argument) {
                    return argument.Equals("/showGuiOnFailure", StringComparison.InvariantCultureIgnoreCase);
                }) != -1);
            }
        }
        /// <summary>
        /// Defaults to OnDemand and overrides it from /context:, parsed ignoring case. Enum.Parse
        /// accepts comma-separated names, so Initialize,Activate sets both flags.
        /// </summary>
        internal static ExecutionContext ExecutionContext {
            get {
                if (!_executionContext.HasValue) {
                    _executionContext = ExecutionContext.OnDemand;
                    int index = Array.FindIndex(Environment.GetCommandLineArgs(), delegate(string argument) {
                        return argument.StartsWith("/context:", StringComparison.InvariantCultureIgnoreCase);
                    });
                    if (index != -1) {
                        string arg = Environment.GetCommandLineArgs()[index];
                        try {
                            _executionContext = (ExecutionContext)Enum.Parse(
                                typeof(ExecutionContext),
                                arg.Substring(arg.IndexOf(':') + 1).Trim(new char[] { '\"' }),
                                true   // ignore case
                                );
                        }
                        catch (Exception ex) {
                            // A bad value is logged and the default stays cached, so the scan
                            // continues as OnDemand.
                            WriteErrorLogException(ex);
                        }
                    }
                }
                return (ExecutionContext)_executionContext;
            }
        }
        internal static bool IsAdmin {
            get {
                WindowsIdentity identity = WindowsIdentity.GetCurrent();
                WindowsPrincipal principal = new WindowsPrincipal(identity);

                // Tests the current process token for the built-in Administrators role.
                return principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
        }
        internal static bool ShowProgressInSilentMode {
            get {
                return (Array.FindIndex(Environment.GetCommandLineArgs(), delegate(string argument) {
                    return argument.Equals("/showProgress", StringComparison.InvariantCultureIgnoreCase);
                }) != -1);
            }
        }

        /// <summary>
        /// Modes are checked in order: remote fix excludes everything, remote check keeps only the
        /// requested Id, and otherwise the context attribute, include patterns and exclude patterns
        /// apply in that order.
        /// </summary>
        private static bool SystemCheckExcluded(ISystemCheck systemCheck) {
            bool excluded = false;

            if (RemoteFix) {
                // exclude them all
                return true;
            }
            // The comparison ignores case and uses the invariant culture; a missing /id: leaves a
            // null id, which matches no check Id, so every check is excluded.
            if (RemoteCheck) {
                // disallow execution if the id does not match the expected (passed in).
                return (string.Compare(_idOfSystemCheckToRemotelyExecute, systemCheck.Id, true, CultureInfo.InvariantCulture) != 0);
            } else { 
                // apply context conditions next
                object[] executionContextCondition =
                    systemCheck.GetType().GetCustomAttributes(typeof(ExecutionContextConditionAttribute), true);
                if (executionContextCondition.Length != 0) {
                    ExecutionContextConditionAttribute condition = executionContextCondition[0] as ExecutionContextConditionAttribute;
                    // The attribute lists the contexts in which a check may run; the check is
                    // dropped when none of them is present in the current context.
                    if ((condition.ExecutionContext & ExecutionContext) == ExecutionContext.None) {
                        // exclude, set flag now.
                        excluded = true;
                    }
                }
                // apply INCLUDE/EXCLUDE criteria next
                if (!excluded) {
                    bool included = false;
                    // Once any include pattern exists, only checks matching one of them survive.
                    // With /i:^Net;^Disk, the Id Printer is excluded and DiskCache is included.
                    if (IncludeExpressions.Count > 0) {
                        // assume we are excluding all but those included,...
                        excluded = true;
                        // if the regex matches, then the current type is included...
                        foreach (string include in IncludeExpressions) {
                            Regex regex = new Regex(include);
                            if (regex.IsMatch(systemCheck.Id)) {
                                excluded = false;
                                included = true;
                                break;
                            }
                        }
                    }
                    // A check that matched an include pattern is never tested against exclude
                    // patterns, so includes take priority over excludes.
                    if (!excluded && !included) {
                        // no need to check further if already excluded or if included
                        foreach (string exclude in ExcludeExpressions) {
                            Regex regex = new Regex(exclude);
                            if (regex.IsMatch(systemCheck.Id)) {
                                excluded = true;
                                break;
                            }
                        }
                    }
                }
                return excluded;
            }
        }
        /// <summary>
        /// Collects patterns from every /exclude: or /e: argument, split on semicolons. A trailing
        /// semicolon leaves an empty pattern, and an empty regex matches any Id.
        /// </summary>
        internal static ReadOnlyCollection<string> ExcludeExpressions {
            get {
                if (_exclusionTypeExpressions == null) {
                    _exclusionTypeExpressions = new List<string>();
                    foreach (string argument in Environment.GetCommandLineArgs()) {
                        if (argument.StartsWith("/exclude:", StringComparison.InvariantCultureIgnoreCase) ||
                            argument.StartsWith("/e:", StringComparison.InvariantCultureIgnoreCase)) {
                            // syntax supports both, e.g. "/e" and "/exclude"
                            // detected the command-line argument that specifies SystemCheck types to exclude
                            string[] expressions = argument.Substring(argument.IndexOf(':') + 1).Split(';');
                            _exclusionTypeExpressions.AddRange(expressions);
                        }
                    }
                    // Sorting only fixes the order in which patterns are tried; it does not change
                    // which checks are excluded.
                    _exclusionTypeExpressions.Sort();
                }
                return _exclusionTypeExpressions.AsReadOnly();
            }
        }
        /// <summary>
        /// Built the same way as ExcludeExpressions, from /include: and /i: arguments, and cached
        /// after the first read.
        /// </summary>
        internal static ReadOnlyCollection<string> IncludeExpressions {
            get {
                if (_inclusionTypeExpressions == null) {
                    _inclusionTypeExpressions = new List<string>();
                    foreach (string argument in Environment.GetCommandLineArgs()) {
                        if (argument.StartsWith("/include:", StringComparison.InvariantCultureIgnoreCase) ||
                            argument.StartsWith("/i:", StringComparison.InvariantCultureIgnoreCase)) {
                            // detected the command-line argument that specifies SystemCheck types to include
                            string[] expressions = argument.Substring(argument.IndexOf(':') + 1).Split(';');
                            _inclusionTypeExpressions.AddRange(expressions);
                        }
                    }
                    _inclusionTypeExpressions.Sort();
                }
                return _inclusionTypeExpressions.AsReadOnly();
            }
        }

        /// <summary>
        /// Reads /remoteCheck: for the session id and the first /id: argument for the check to run.
        /// The mode is on only when the session id is non-empty after quotes are trimmed.
        /// </summary>
        private static bool RemoteCheck {
            get {
                if (!_remoteCheck.HasValue) {
                    // parse the command line only once!
                    string sessionId = string.Empty;
                    // examine the command line for the flag denoting "remote check only"
                    foreach (string argument in Environment.GetCommandLineArgs()) {
                        if (argument.StartsWith("/remoteCheck:", StringComparison.InvariantCultureIgnoreCase)) {
                            sessionId = argument.Substring(argument.IndexOf(':') + 1).Trim(new char[] { '\"' });
                            _sessionId = sessionId;
                            break;
                        }
                    }

                    // examine the command line for the id of the system check to execute
                    foreach (string argument in Environment.GetCommandLineArgs()) {
                        if (argument.StartsWith("/id:", StringComparison.InvariantCultureIgnoreCase)) {
                            _idOfSystemCheckToRemotelyExecute = argument.Substring(argument.IndexOf(':') + 1).Trim(new char[] { '\"' });
                            break;
                        }
                    }
                    // An empty or missing session value leaves remote-check mode off, even though
                    // the /id: value has already been stored.
                    _remoteCheck = !string.IsNullOrEmpty(sessionId);
                }
                return (bool)_remoteCheck;
            }
        }

        /// <summary>
        /// Works like RemoteCheck but reads /remoteFix:, and stores the /id: value as the problem
        /// fix id.
        /// </summary>
        private static bool RemoteFix { 
            get {
                if (!_remoteFix.HasValue) {
                    // parse the command line only once!
                    string sessionId = string.Empty;
                    // examine the command line for the flag denoting "remote fix only"
                    foreach (string argument in Environment.GetCommandLineArgs()) {
                        if (argument.StartsWith("/remoteFix:", StringComparison.InvariantCultureIgnoreCase)) {
                            sessionId = argument.Substring(argument.IndexOf(':') + 1).Trim(new char[] { '\"' });
                            _sessionId = sessionId;
                            break;
                        }
                    }

                    // examine the command line for the id of the problem fix to execute
                    foreach (string argument in Environment.GetCommandLineArgs()) {
                        if (argument.StartsWith("/id:", StringComparison.InvariantCultureIgnoreCase)) {
                            _idOfProblemFixToRemotelyExecute = argument.Substring(argument.IndexOf(':') + 1).Trim(new char[] { '\"' });
                            break;
                        }
                    }
                    // Both properties write _sessionId, so when both arguments are present the
                    // value depends on which property is read first.
                    _remoteFix = !string.IsNullOrEmpty(sessionId);
                }
                return (bool)_remoteFix;
            }
        }

        /// <summary>
        /// Null until RemoteCheck or RemoteFix has found a session argument.
        /// </summary>
        private static string SessionId {
            get {
                return _sessionId;
            }
        }

        /// <summary>
        /// Starts this executable again with the given arguments and returns the new process.
        /// </summary>
        private static Process LaunchAsAdmin(string[] arguments) {
            // launch an elevated instance of this executable with the given arguments
            StringBuilder arg = new StringBuilder();
            foreach (string argument in arguments) {
                // Each argument is followed by a space and added unquoted, so an argument
                // containing spaces reaches the new process as several arguments.
                arg.AppendFormat("{0} ", argument);
            }
            ProcessStartInfo info = new ProcessStartInfo(
                 Assembly.GetExecutingAssembly().Location,
                 arg.ToString());
            info.Verb = "runas";      // request elevation
            ConditionalTrace(string.Format("Launching SSV with [{0}]", info.Arguments));
            return Process.Start(info);
        }

        /// <summary>
        /// Falls back to the user's documents folder combined with DefaultResultsFileName when no
        /// /results: argument is given.
        /// </summary>
        internal static string SilentResultsFilePath(DateTime endTime) {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), DefaultResultsFileName(endTime));

            int index = Array.FindIndex(Environment.GetCommandLineArgs(), delegate(string argument) {
                return argument.StartsWith("/results:", StringComparison.InvariantCultureIgnoreCase);
            });
            if (index != -1) {
                string arg = Environment.GetCommandLineArgs()[index];
                // Splits at the first colon, so /results:C:\out\r.htm keeps the whole path
                // C:\out\r.htm, with surrounding quotes trimmed.
                path = arg.Substring(arg.IndexOf(':') + 1).Trim(new char[] { '\"' });               
            }

            return path;
        }

        /// <summary>
        /// A single construction point shared by both loader methods and the built-in check.
        /// </summary>
        private static SystemCheckInfo CreateSystemCheckInfo(
            string assemblyPathOrFullName, ISystemCheck systemCheck, ExecutionTier executionTier) {

            return new SystemCheckInfo(assemblyPathOrFullName, systemCheck, executionTier);
        }
    }
}
