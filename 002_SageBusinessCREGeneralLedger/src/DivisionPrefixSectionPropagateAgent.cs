/*
 * Keeps the PBALTA and PBALTB columns of a division table in step with its PBPRFX column. On
 * activation the table is found by DataSetName and DataTableName, inside a named DataSet or
 * directly in the working set. If it has all three columns, a ColumnChanged handler is attached.
 * Each new PBPRFX value is then split by the formatting service into its company-level and
 * division-level sections, which are written to PBALTA and PBALTB. The FormattingService is
 * created on the first change and reused after that.
 */
using System;

using Sage.AOF;

using Entities=Sage.Business.CRE.Entities;
using Sage.Business.CRE;
using Sage.Business.CRE.GeneralLedger.GeneralLedgerServices;
using Sage.Business.CRE.Shared;

using Sage.CRE.GeneralLedger.Public;

using Sage.Business.CRE.FormattingService;

namespace Sage.Business.CRE.GeneralLedger
{
    public class DivisionPrefixSectionPropagateAgent : Agent
    {
        /// <summary>
        /// Stays null until GetSection first needs it; one instance then serves every later change.
        /// </summary>
        FormattingService _fs;

        private string _sDataSetName = "";
        private string _sDataTableName = "";

        public DivisionPrefixSectionPropagateAgent()
        {
        }

        protected override void OnActivate()
        {

            System.Data.DataTable dt = GetDivisionsTable();
            // All three columns are required because the handler reads PBPRFX and writes the other
            // two by name. A table without them gets no handler.
            if (dt != null && dt.Columns.Contains("PBPRFX")
                && dt.Columns.Contains("PBALTA")
                && dt.Columns.Contains("PBALTB"))
            {
                dt.ColumnChanged += new System.Data.DataColumnChangeEventHandler(dt_ColumnChanged);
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

        private System.Data.DataTable GetDivisionsTable()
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

        /// <summary>
        /// ColumnChanged runs after the value is stored. Writing PBALTA and PBALTB raises this
        /// event again for those columns, but the name check makes those nested calls do nothing,
        /// so there is no recursion.
        /// </summary>
        private void dt_ColumnChanged(object sender, System.Data.DataColumnChangeEventArgs e)
        {
            // Make sure we are dealing with the right column
            if (e.Column.ColumnName == "PBPRFX")
            {
                // For example, a new prefix value is split so that its company-level section goes
                // to PBALTA and its division-level section goes to PBALTB.
                e.Row["PBALTA"] = GetSection(GLServiceConstants.CompanyLevel, e.ProposedValue);
                e.Row["PBALTB"] = GetSection(GLServiceConstants.DivisionLevel, e.ProposedValue);
            }
        }

        /// <summary>
        /// A DBNull proposed value becomes an empty string through ToString before it is passed to
        /// the formatter.
        /// </summary>
        private string GetSection(int iSectionNum, Object oProposedValue)
        {
            if (_fs == null)
            {
                _fs = new FormattingService();
            }
            return _fs.GetSection("GLM_MASTER_ACCOUNT_PREFIX_AB",
             "PBPRFX", iSectionNum, oProposedValue.ToString());
        }
    }
}
