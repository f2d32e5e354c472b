using System;
using System.Data;

namespace Sage.Data.AOF
{
    /// <summary>
    /// A message about one column of one row, an error unless given another message type.
    /// </summary>
    public class RowColumnException : Exception
    {
        public enum MessageType
        {
            Error,
            Information
        }

        private readonly DataRow _row;
        private readonly string _columnName;
        private readonly MessageType _type;

        public RowColumnException(DataRow row, string columnName, string message, DataRowAction action)
            : this(row, columnName, message, action, MessageType.Error)
        {
        }

        public RowColumnException(DataRow row, string columnName, string message, DataRowAction action, MessageType type)
            : base(message)
        {
            _row = row;
            _columnName = columnName;
            _type = type;
        }

        public DataRow Row
        {
            get { return _row; }
        }

        public string ColumnName
        {
            get { return _columnName; }
        }

        public MessageType Type
        {
            get { return _type; }
        }
    }
}
