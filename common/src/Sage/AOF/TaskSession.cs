using System;
using Sage.Messaging;

namespace Sage.AOF
{
    /// <summary>
    /// The working set of one task run. Validation and warning messages for the user go out through
    /// the host's message board, to whatever target the host registered for their message ids.
    /// </summary>
    public class TaskSession : WorkingSet
    {
        public const string ValidationMessageId = "TaskSession.Validation";
        public const string WarningMessageId = "TaskSession.Warning";

        private readonly IMessageBoard _messageBoard;

        public TaskSession(IMessageBoard messageBoard)
        {
            _messageBoard = messageBoard;
        }

        /// <summary>
        /// Tells the user why a value or a request was refused; the exception is the argument.
        /// </summary>
        public void SendValidation(Exception exception)
        {
            _messageBoard.SendMessage(new MessageTypeDescriptor(ValidationMessageId).Xml, exception);
        }

        /// <summary>
        /// Shows the user a warning; returns the board's response XML.
        /// </summary>
        public string SendWarning(Exception exception)
        {
            return _messageBoard.SendMessage(new MessageTypeDescriptor(WarningMessageId).Xml, exception);
        }
    }
}
