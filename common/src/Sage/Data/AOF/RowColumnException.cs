using System;
using System.Data;

namespace Sage.Data.AOF
{
    /// <summary>
    /// A message about one column of one row, an error unless given another message type; only the
    /// message is kept.
    /// </summary>
    public class RowColumnException : Exception
    {
        public enum MessageType
        {
            Error,
            Information
        }

        public RowColumnException(DataRow row, string columnName, string message, DataRowAction action)
            : this(row, columnName, message, action, MessageType.Error)
        {
        }

        public RowColumnException(DataRow row, string columnName, string message, DataRowAction action, MessageType type)
            : base(message)
        {
        }
    }
}
