using System;
using System.Globalization;

namespace Sage.Diagnostics
{
    /// <summary>
    /// Argument checks shared by the program's classes. A failed check is logged under the caller's
    /// source name and thrown as an argument exception naming the parameter.
    /// </summary>
    public static class ArgumentValidator
    {
        public static void ValidateNonNullReference(object value, string name, string source)
        {
            if (value == null)
            {
                Fail(new ArgumentNullException(name), source);
            }
        }

        public static void ValidateNonEmptyString(string value, string name, string source)
        {
            if (value == null)
            {
                Fail(new ArgumentNullException(name), source);
            }
            if (value.Length == 0)
            {
                Fail(new ArgumentException(String.Format(CultureInfo.InvariantCulture, "The argument {0} must not be empty.", name), name), source);
            }
        }

        public static void ValidateNonNullIntPtr(IntPtr value, string name, string source)
        {
            if (value == IntPtr.Zero)
            {
                Fail(new ArgumentNullException(name), source);
            }
        }

        /// <summary>
        /// Both bounds are inclusive; a range whose maximum is below its minimum admits nothing.
        /// </summary>
        public static void ValidateIntegerRange(int value, string name, string source, int minimum, int maximum)
        {
            if (value < minimum || value > maximum)
            {
                Fail(new ArgumentOutOfRangeException(name, value, String.Format(CultureInfo.InvariantCulture, "The argument {0} must lie between {1} and {2}.", name, minimum, maximum)), source);
            }
        }

        private static void Fail(ArgumentException exception, string source)
        {
            EventLogger.WriteMessage(source, exception.Message, MessageType.Error);
            throw exception;
        }
    }
}
