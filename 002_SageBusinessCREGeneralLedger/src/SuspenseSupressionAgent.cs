/*
 * Rejects entries in a configured column whose unformatted text is all 9s. Activation attaches a
 * ColumnChanging handler to the table found by DataSetName and DataTableName, provided it has
 * ColumnName; Detach removes it. The handler unformats each non-empty proposed value using
 * MetaTableName and MetaFieldName. If every character is '9', a RowColumnException is posted to
 * the global Validator message board and then thrown. The throw propagates out of the column
 * setter, so the value is not stored.
 */
using System;

using Sage.AOF;

using Sage.Business.CRE;
using Sage.Business.CRE.GeneralLedger.GeneralLedgerServices;
using Sage.Business.CRE.Shared;

using Sage.Data.AOF;

using Sage.Business.CRE.FormattingService;

namespace Sage.Business.CRE.GeneralLedger
{
    public class SuspenseSupressionAgent : Agent
    {
        FormattingService _fs;

        private string _sDataSetName = "";
        private string _sDataTableName = "";
        private string _sColumnName = "";
        private string _sMetaTableName = "";
        private string _sMetaFieldName = "";

        /// <summary>
        /// One cached delegate serves both Attach and Detach.
        /// </summary>
        private System.Data.DataColumnChangeEventHandler _dcce;

        public SuspenseSupressionAgent()
        {
        }
        protected override void OnActivate()
        {
            Attach();
        }
        /// <summary>
        /// The table is looked up again using the current names. If DataSetName, DataTableName or
        /// ColumnName changed after Attach, this may target another table or none.
        /// </summary>
        public void Detach()
        {
            System.Data.DataTable dt = GetTable();
            if (dt != null && dt.Columns.Contains(ColumnName))
            {
                dt.ColumnChanging -= Handler;
            }
        }
        public void Attach()
        {
            System.Data.DataTable dt = GetTable();
            if (dt != null && dt.Columns.Contains(ColumnName))
            {
                dt.ColumnChanging += Handler;
            }
        }

        public string DataSetName
        {
            get
            {
                return _sDataSetName;
            }
            set
            {
                _sDataSetName = value;
            }
        }
        public string DataTableName
        {
            get
            {
                return _sDataTableName;
            }
            set
            {
                _sDataTableName = value;
            }
        }
        public string ColumnName
        {
            get
            {
                return _sColumnName;
            }
            set
            {
                _sColumnName = value;
            }
        }
        public string MetaTableName
        {
            get
            {
                return _sMetaTableName;
            }
            set
            {
                _sMetaTableName = value;
            }
        }
        public string MetaFieldName
        {
            get
            {
                return _sMetaFieldName;
            }
            set
            {
                _sMetaFieldName = value;
            }
        }
        private System.Data.DataColumnChangeEventHandler Handler
        {
            get
            {
                // Create the handler if one did not exist
                if (_dcce == null)
                {
                    _dcce = new System.Data.DataColumnChangeEventHandler(dt_ColumnChanging);
                }
                return _dcce;
            }
        }

        private System.Data.DataTable GetTable()
        {
            System.Data.DataTable dt = null;

            if (DataTableName == null || DataTableName.Length == 0)
            {
                // Not much to do w/o data table name so return null
                return dt;
            }

            System.Data.DataSet ds = null;

            // See if we have a DataSet
            if (DataSetName != null && DataSetName.Length > 0 && workingSet.Contains(DataSetName))
            {
                ds = (System.Data.DataSet)workingSet.GetValue(DataSetName);
            }

            // See if the DataSet exists in the working set
            if (ds != null && ds.Tables.Contains(DataTableName))
            {
                dt = ds.Tables[DataTableName];
            }

            // See if the DataTable exists by itself
            if (dt == null && workingSet.Contains(DataTableName))
            {
                dt = (System.Data.DataTable)workingSet.GetValue(DataTableName);
            }
            return dt;
        }

        private void dt_ColumnChanging(object sender, System.Data.DataColumnChangeEventArgs e)
        {
            // Make sure we are dealing with the right column
            if (e.Column.ColumnName.Equals(ColumnName))
            {
                // We must be dealing with a non-null value
                if (e.ProposedValue.ToString().Length > 0)
                {                    
                    if (_fs == null)
                    {
                        _fs = new FormattingService();
                    }

                    string unformattedText = _fs.UnformatText(this.MetaTableName, this.MetaFieldName, e.ProposedValue.ToString());
                    char[] uformattedArray = unformattedText.ToCharArray();
                    // For example, if UnformatText yields "99999" the entry is rejected, while
                    // "99998" returns at the '8'. Unformatted text that is empty passes the loop
                    // and is also rejected.
                    foreach (char c in uformattedArray)
                    {
                        if (c != '9') //contains non-nines
                        {
                            return; //exit
                        }
                    }

                    SuspenseSupressionAgent.ReportError(e.Row, e.Column, "A suspense entry (i.e. all '9's) is not valid.  A suspense entry will automatically be created for you.", System.Data.DataRowAction.Change);                      
                }
            }
        }

        /// <summary>
        /// Does nothing when the message is empty. Otherwise a new WorkingSet is used only to reach
        /// the global message board. The message is sent before the throw, so listeners receive it
        /// even though the exception aborts the change.
        /// </summary>
        private static void ReportError(System.Data.DataRow row, System.Data.DataColumn column, string strError, System.Data.DataRowAction action)
        {
            if (strError.Length > 0)
            {
                WorkingSet workingSet = new WorkingSet();
                RowColumnException ex = new RowColumnException(row,
                    column.ColumnName, strError, action);

                workingSet.MessageBoard(WorkingSetScope.Global).SendMessage(
                    new Sage.Messaging.MessageTypeDescriptor("Validator").Xml,
                    ex);
                throw ex;
            }
        }        
    }
}
