using System;
using System.Diagnostics;
using System.Globalization;

namespace Sage.Diagnostics
{
    /// <summary>
    /// Writes the program's diagnostic messages. Each message goes to the trace listeners as one
    /// line "Severity: source: message"; errors and warnings also go to standard error.
    /// </summary>
    public static class EventLogger
    {
        public static void WriteMessage(string source, string message, MessageType type)
        {
            string line = String.Format(CultureInfo.InvariantCulture, "{0}: {1}: {2}", type, source, message);
            Trace.WriteLine(line);
            if (type != MessageType.Information)
            {
                Console.Error.WriteLine(line);
            }
        }
    }
}
