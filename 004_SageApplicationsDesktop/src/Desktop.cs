/*
 * Starts the desktop shell. It first sets up ConfigLocator and repairs the registered install
 * folder. Then it uses a COM paths object to check that master.qxm exists and to refresh a shared
 * interop DLL when a newer copy is present. Next it shows a COM splash screen, which is freed
 * either by a one-shot timer or by Main's finally block. Last, it runs ShellMainFrame with the
 * configuration file path added after the command-line arguments. The splash text comes from the
 * XML configuration file and the registry, and the static splash fields are shared between the UI
 * thread and the timer's thread-pool thread.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.XPath;
using System.Security;
using System.Threading;
using System.Globalization;
using Sage.Diagnostics;
using Sage.Configuration;
using Sage.Desktop;
using Sage.UI.AppShell;
using Sage.UI.CommonDialogs;

namespace Sage.Applications.Desktop
{

    /// <summary>
    /// Main Class for the Desktop Application.
    /// </summary>
    public class Desktop
    {
        /// <summary>
        /// COM splash object created in Main; SplashScreenRelease sets it back to null once it is
        /// released.
        /// </summary>
        private static ITSSplashScreen3 _splashScreen = null;
        /// <summary>
        /// One-shot timer that releases the splash screen on a thread-pool thread if the shell is
        /// still running when it fires.
        /// </summary>
        private static System.Threading.Timer _splashScreenTimer = null;
        /// <summary>
        /// Kept in a static field so the same delegate instance is handed to the timer.
        /// </summary>
        private static TimerCallback SplashScreenTimerCallback = new TimerCallback(SplashScreenRelease);

        /// <summary>
        /// Main entry point for the Desktop (Win 32) Application.
        /// </summary>
        /// <param name="arguments">Accepts Command Line Arguments.</param>
        [STAThread]
        private static void Main(String[] arguments)
        {
            try
            {
                // ConfigLocator and the registered folder must be set up before anything below
                // reads the configuration file, splash data or product name.
                InitializeConfigurationSettings();

                // Verify the Common Files needed for Paths and then show the splash screen
                Boolean displaySplashScreen = true;

                // We need to verify the master.qxm file exists 
                Sage.Configuration.IPaths paths = null;
                try
                {
                    // A missing or unregistered ProgID returns null or throws into the empty
                    // catch; either way paths stays null and both file checks below are skipped.
                    Type pathsType = Type.GetTypeFromProgID("Sage.STO.Core.Paths.9.5");
                    if (pathsType != null)
                    {
                        paths = (Sage.Configuration.IPaths)Activator.CreateInstance(pathsType);
                    }
                }
                catch (Exception)
                {
                }

                // With no paths object nothing is checked, and the splash screen and shell still
                // start.
                if (paths != null)
                {
                    string filename = paths.AccountingPaths.GlobalFolder + "\\master.qxm";
                    bool exists = File.Exists(filename);

                    // A missing file clears displaySplashScreen, so neither the splash screen nor
                    // the shell starts and Main falls through to its finally block.
                    if (exists == false)
                    {
                        displaySplashScreen = false;
                        // ProductName reads the XML configuration file, so a failure here lands in
                        // the general catch below.
                        MessageBox.Show(Strings.MasterQXMCannotBeFound, ProductName + Strings.MasterQXMMissing, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    }
                }

                if (paths != null)
                {
                    if (displaySplashScreen)
                    {
                        // Both DLL names live in the shared folder; only the first one is copied
                        // over the second, never the reverse.
                        String runtimeInteropFilename = paths.SharedFolder + "\\Sage.STO.DMTasks.97B.dll";
                        String fallbackInteropFilename = paths.SharedFolder + "\\Sage.STO.DMTasks.dll";
                        bool runtimeInteropExists = File.Exists(runtimeInteropFilename);
                        bool fallbackInteropExists = File.Exists(fallbackInteropFilename);

                        // Nothing is copied unless both files already exist.
                        if (runtimeInteropExists)
                        {
                            if (fallbackInteropExists)
                            {
                                try
                                {
                                    //Update if runtime is newer.
                                    FileVersionInfo runtimeInteropVersionInfo = FileVersionInfo.GetVersionInfo(runtimeInteropFilename);
                                    FileVersionInfo fallbackInteropVersionInfo = FileVersionInfo.GetVersionInfo(fallbackInteropFilename);
                                    if ((runtimeInteropVersionInfo.FileMajorPart > fallbackInteropVersionInfo.FileMajorPart) 
                                        || ((runtimeInteropVersionInfo.FileMajorPart == fallbackInteropVersionInfo.FileMajorPart) && (runtimeInteropVersionInfo.FileMinorPart > fallbackInteropVersionInfo.FileMinorPart)) 
                                        || ((runtimeInteropVersionInfo.FileMajorPart == fallbackInteropVersionInfo.FileMajorPart) && (runtimeInteropVersionInfo.FileMinorPart == fallbackInteropVersionInfo.FileMinorPart) && (runtimeInteropVersionInfo.FileBuildPart > fallbackInteropVersionInfo.FileBuildPart)) 
                                        || ((runtimeInteropVersionInfo.FileMajorPart == fallbackInteropVersionInfo.FileMajorPart) && (runtimeInteropVersionInfo.FileMinorPart == fallbackInteropVersionInfo.FileMinorPart) && (runtimeInteropVersionInfo.FileBuildPart == fallbackInteropVersionInfo.FileBuildPart) && (runtimeInteropVersionInfo.FilePrivatePart > fallbackInteropVersionInfo.FilePrivatePart)))
                                    {
                                        // Resetting the attributes first lets Delete succeed on a
                                        // read-only file. If the copy then fails, the empty catch
                                        // leaves the fallback file deleted.
                                        File.SetAttributes(fallbackInteropFilename, FileAttributes.Normal);
                                        File.Delete(fallbackInteropFilename);
                                        File.Copy(runtimeInteropFilename, fallbackInteropFilename);
                                    }
                                }
                                catch(Exception)
                                {
                                    //Unable to compare or unable to update.
                                }
                            }
                        }
                    }
                }

                if (displaySplashScreen)
                {
                    // When the application starts, we always display the 
                    // Sage Splash Screen.  We need to create the COM object.
                    // See GetSplashScreenData for more information on this...
                    Type splashScreenType;
                    try
                    {
                        splashScreenType = Type.GetTypeFromProgID("Sage.UI.CommonDialogs.SplashScreen");
                        if (splashScreenType != null)
                        {
                            _splashScreen = (ITSSplashScreen3)Activator.CreateInstance(splashScreenType);
                        }
                    }
                    catch (Exception)
                    {
                    }

                    // If creating the splash object failed, startup goes on without a splash
                    // screen or timer.
                    if (_splashScreen != null)
                    {
                        _splashScreen.Show(IntPtr.Zero, GetSplashScreenData(), 4);
                        // Due time 5000 ms with period Infinite, so the callback fires exactly
                        // once, about five seconds after the splash is shown.
                        _splashScreenTimer = new System.Threading.Timer(SplashScreenTimerCallback, null, 5000, System.Threading.Timeout.Infinite);
                    }

                    // Adding the config file to the list of arguments to the shell.
                    String[] desktopArguments = new String[arguments.Length + 1];
                    // The configuration file path always ends up last. For example, arguments
                    // ["/a"] become ["/a", path], and an empty array becomes [path].
                    arguments.CopyTo(desktopArguments, 0);
                    desktopArguments[desktopArguments.Length - 1] = ConfigurationFile();

                    // Registered before Application.Run so exceptions on the UI thread reach the
                    // handler below rather than the default Windows Forms dialog.
                    Application.ThreadException += new ThreadExceptionEventHandler(UnhandledWinformExceptionHandler);

                    // We have to initialize the Message Proxy BEFORE we start the shell so that it can get the
                    // properties in order to consolidate the information if need be.
                    Sage.Messaging.MessagingHostProcessController.Start();
                    
                    // Blocks until the main frame closes; the finally block then frees the splash
                    // screen if the timer has not already done so.
                    Application.Run(new ShellMainFrame(desktopArguments));
                }
            }
            catch (SecurityException securityException)
            {
                // Listed before the general catch because SecurityException derives from Exception
                // and would otherwise never be reached.
                String message = String.Format(Strings.InsufficientNETRightsToRunFormat, securityException.Message);
                MessageBox.Show
                    (message,
                    Strings.InsufficientAccessRights,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Stop);
            }
            catch (Exception exception)
            {
                // The error is written to the event log under the assembly name before the user
                // sees it.
                String message = String.Format(Strings.CriticalErrorHasOccuredFormat, exception.Message);
                EventLogger.WriteMessage(Assembly.GetExecutingAssembly().GetName().Name, message, MessageType.Error);
                String title;
                try
                {
                    // Reading ProductName re-opens the configuration file, which may be the very
                    // thing that failed.
                    title = ProductName;
                }
                catch (Exception)
                {
                    // The failure may be that of the configuration file, which then gives no title.
                    title = AssemblyName;
                }
                MessageBox.Show
                    (message,
                    title,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Stop);
            }
            finally
            {
                // Runs on every exit path, so the COM object and the timer are freed even after an
                // error or an early stop.
                SplashScreenRelease(null);
            }
        }

        private static void InitializeConfigurationSettings()
        {
            ConfigLocator.BaseVersionIndependentPath = "Common Desktop";
            // With the fixed version property this gives "Common Desktop\Version 2.0".
            ConfigLocator.BaseConfigPath = String.Format("{0}\\Version {1}", ConfigLocator.BaseVersionIndependentPath, ConfigurationFileVersion);
            ConfigLocator.ApplicationFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            String registeredFolder = null;
            if (PathRegistrar.IsRegistered("CommonDesktopFolder"))
            {
                registeredFolder = PathRegistrar.GetRegisteredPath("CommonDesktopFolder");
            }

            // The comparison ignores case, so a path that differs only in case is left alone. A
            // missing, empty or different value is rewritten with the folder this executable runs
            // from.
            if (String.IsNullOrEmpty(registeredFolder) ||
                String.Compare(registeredFolder, ConfigLocator.ApplicationFolder, true, CultureInfo.CurrentCulture) != 0)
            {
				//repair the key
                PathRegistrar.RegisterPath("CommonDesktopFolder", ConfigLocator.ApplicationFolder);
            }

            // The language id is read from the all-users settings key under \General.
            ConfigLocator.LangId = Convert.ToInt32(DataRegistry.OpenKeyedValueSet(DataScope.AllUsers, "Common Desktop\\Settings", "Settings").GetValue("\\General", "LangID"));
            // The resource folder is a subfolder named after the language id; for example, an id
            // of 7 gives <ApplicationFolder>\7.
            ConfigLocator.ResourceFolder = Path.Combine(ConfigLocator.ApplicationFolder, ConfigLocator.LangId.ToString());
        }

        /// <summary>
        /// Depends on ConfigLocator.ConfigurationFolder, so it is only meaningful after
        /// InitializeConfigurationSettings has run.
        /// </summary>
        private static String ConfigurationFile()
        {
            return Path.Combine(ConfigLocator.ConfigurationFolder, "ApplicationSettings.tmbs");
        }

        /// <summary>
        /// Forces the splashscreen to be relased
        /// </summary>
        /// <param name="state"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        private static void SplashScreenRelease(object state)
        {
            // Release the Splash Screen after the specified amount of time
            if (_splashScreen != null)
            {
                // This can be reached from the timer thread and from Main's finally, one call at a
                // time. Each field is nulled after release so a repeat call skips it.
                Marshal.ReleaseComObject(_splashScreen);
                _splashScreen = null;
            }
            if (_splashScreenTimer != null)
            {
                _splashScreenTimer.Dispose();
                _splashScreenTimer = null;
            }
        }




        /// <summary>
        /// Handles exceptions raised on the Windows Forms thread: it shows the type, message and
        /// stack trace, logs the same text, then ends the process.
        /// </summary>
        static void UnhandledWinformExceptionHandler(object sender, ThreadExceptionEventArgs args)
        {
            // default behavior
            String type = args.Exception.GetType().ToString();
            String message = String.Format(Strings.UnhandledDesktopExceptionFormat, type, args.Exception.Message, args.Exception.StackTrace);
            MessageBox.Show(message, Strings.FatalErrorDesktopApplicationExiting, MessageBoxButtons.OK, MessageBoxIcon.Stop);
            EventLogger.WriteMessage(Assembly.GetExecutingAssembly().GetName().Name, message, MessageType.Error);
            // Exits with code 0 whatever the exception was, so callers that read the exit code see
            // no failure.
            Environment.Exit(0);
        }

        /// <summary>
        /// Gets all the XML data for the SplashScreen, and provides variable substitution.
        /// </summary>
        /// <returns></returns>
        private static IGetSplashScreenData GetSplashScreenData()
        {
            // Built through the setter interface and returned through the getter interface, so the
            // splash object only reads the finished data.
            ISetSplashScreenData splashInfo = new SplashScreenData();

            // Insert the variables substituted splash image...
            splashInfo.SplashImage = SplashImageEnum.CommonDesktop;

            splashInfo.AddVersionTextLine(String.Format(Strings.VersionFormat, DisplayVersion));

            splashInfo.AddCopyrightTextLine(String.Format(Strings.CopyrightFormat, AssemblyCopyright));
            splashInfo.AddCopyrightTextLine(CompanyName);
            splashInfo.AddCopyrightTextLine(Strings.AllRightsReserved);

            AddAdditionalCopyrights(splashInfo);

            splashInfo.AddContactTextLine(ProductUrl);

            // This controls where the splash screen image is located.
            splashInfo.SplashImagePath = Path.Combine(ConfigLocator.ConfigurationFolder, "SplashImage.BMP");

            return (IGetSplashScreenData)splashInfo;
        }

        private static void AddAdditionalCopyrights(ISetSplashScreenData splashInfo)
        {
            IKeyValueSet settings = DataRegistry.OpenKeyedValueSet(DataScope.AllUsers, "Common Desktop\\Settings", "Settings");
            IKeyValueSet[] additionalCopyRights = settings.GetAllKeyValueSets("\\Copyrights");
            foreach(IKeyValueSet additionalCopyRight in additionalCopyRights)
            {
                splashInfo.AddCopyrightTextLine(String.Empty);
                foreach(string individualCopyRight in additionalCopyRight.Value.Split(new char[] {':'}))
                {
                    splashInfo.AddCopyrightTextLine(individualCopyRight);
                }
            }
        }

        #region Private Properties

        private static String ProductName
        {
            get
            {
                return ConfigurationSetting("//Application/@Name");
            }
        }

        private static String CompanyName
        {
            get
            {
                return ConfigurationSetting("//Application/@CompanyName");
            }
        }

        private static String ProductUrl
        {
            get
            {
                return ConfigurationSetting("//Application/@ProductUrl");
            }
        }

        /// <summary>
        /// Re-reads and parses the whole configuration file on every call. It returns the string
        /// value of the first node the XPath selects, or an empty string when nothing matches, and
        /// throws if the file is missing or is not well-formed XML.
        /// </summary>
        private static String ConfigurationSetting(String xpathExpression)
        {
            String returnValue = String.Empty;
            // open the configuration file as an XPathDocument
            XmlReaderSettings readerSettings = new XmlReaderSettings();
            // DTDs are parsed, but with no XmlResolver no external DTD or entity is fetched.
            readerSettings.DtdProcessing = DtdProcessing.Parse;
            readerSettings.XmlResolver = null;
            XPathDocument document;
            using (XmlReader reader = XmlReader.Create(ConfigurationFile(), readerSettings))
            {
                document = new XPathDocument(reader);
            }
            XPathNavigator navigator = document.CreateNavigator();
            // select the node, return it
            XPathNodeIterator iterator = navigator.Select(xpathExpression);
            // Only the first match is used; any further matches are ignored.
            if (iterator.MoveNext())
            {
                returnValue = iterator.Current.Value;
            }

            return returnValue;
        }

        private static String AssemblyLocation
        {
            get
            {
                return Assembly.GetExecutingAssembly().Location;
            }
        }

        private static String AssemblyName
        {
            get
            {
                return Assembly.GetExecutingAssembly().GetName().Name;
            }
        }

        private static String AssemblyCopyright
        {
            get
            {
                String value = "2004";
                Object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
                if (attributes.Length == 1)
                {
                    AssemblyCopyrightAttribute copyright = (AssemblyCopyrightAttribute)attributes[0];
                    if (copyright.Copyright != String.Empty)
                    {
                        // scrape the value out of copyright *cheap way*
                        value = copyright.Copyright;
                        // The result runs from the first digit to the last digit, including
                        // whatever lies between. For example, "X (c) 12-34 Y" becomes "12-34".
                        int first = value.IndexOfAny(new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' });
                        int last = value.LastIndexOfAny(new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' });
                        if (first >= 0)
                        {
                            value = value.Substring(first, (last - first) + 1);
                        }
                    }
                }

                return value;
            }
        }

        private static String ConfigurationFileVersion
        {
            get
            {
                // Used to build ConfigLocator.BaseConfigPath, so changing it moves the folder the
                // configuration is read from.
                return "2.0";
            }
        }

        private static String DisplayVersion
        {
            get
            {
                return "2.0";
            }
        }

        private static String RegisteredUser
        {
            get
            {
                return Environment.UserName;
            }
        }
        #endregion
    }
}
