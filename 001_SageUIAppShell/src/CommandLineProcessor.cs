/*
 * Applies shell command-line arguments to an ApplicationManager. An existing path ending in
 * ".tmbs" becomes ApplicationFile, "-mc=value" sets ModifiedConfigID and "-st=value" sets
 * InstanceStartupTask.
 */
using System;
using System.IO;

namespace Sage.UI.AppShell
{
    /// <summary>
    /// Handles all Command Line parsing and processing tasks for the App Shell.
    /// </summary>
    internal class CommandLineProcessor
    {
        /// <summary>
        /// The private constructor leaves only the static entry point available.
        /// </summary>
        private CommandLineProcessor()
        {
        }

        public static void ProcessCommandLine(ApplicationManager appManager, string[] arguments)
        {
            // A null array is ignored. Arguments that match no pattern are skipped, and a later
            // matching argument overwrites an earlier one.
            if (arguments != null)
            {
                foreach (string argument in arguments)
                {
                    if (ArgumentIsConfigFile(argument))
                    {
                        appManager.ApplicationFile = argument;
                    }
                    else if (ArgumentIsModifiedConfigID(argument))
                    {
                        appManager.ModifiedConfigID = StripFlagFromArgument(argument);
                    }
                    else if (ArgumentIsStartupTask(argument))
                    {
                        appManager.InstanceStartupTask = StripFlagFromArgument(argument);
                    }
                }
            }
        }

        private static bool ArgumentIsConfigFile(string argument)
        {
            return argument.ToLower().EndsWith(".tmbs")
                    && File.Exists(argument);
        }

        private static bool ArgumentIsStartupTask(string argument)
        {
            // The prefix is matched case-insensitively, and the length check rejects a bare "-st="
            // that has no value.
            return argument.ToLower().StartsWith("-st=") && argument.Length > 4;
        }

        private static bool ArgumentIsModifiedConfigID(string argument)
        {
            return argument.ToLower().StartsWith("-mc=") && argument.Length > 4;
        }

        private static string StripFlagFromArgument(string argument)
        {
            // Removes the four-character flag and keeps the original casing of the value, so
            // "-ST=Invoices" gives "Invoices".
            return argument.Substring(4, argument.Length - 4);
        }
    }
}
