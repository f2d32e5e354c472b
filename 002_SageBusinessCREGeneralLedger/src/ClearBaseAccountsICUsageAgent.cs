/*
 * Resets the intercompany status of every base account row to "not intercompany" when the agent
 * activates. The table is found by name: first inside a DataSet held in the working set under
 * DataSetName, then as a DataTable stored in the working set under DataTableName. Both names must
 * be set before activation. If no table is found, activation changes nothing.
 */
using System;
using Sage.AOF;
using Sage.CRE.GeneralLedger.Public;
using Sage.Business.AOF.Util;

namespace Sage.Business.CRE.GeneralLedger
{
    public class ClearBaseAccountsICUsageAgent : Sage.AOF.Agent
    {
        private string _sDataSetName = "";
        private string _sDataTableName = "";

        public ClearBaseAccountsICUsageAgent()
        {
        }

        protected override void OnActivate()
        {
            System.Data.DataTable dt = GetBaseAccountsTable();
            if (dt != null)
            {
                // An empty table leaves the loop without any edits. A found table without a
                // BSICSTS column throws at the first row.
                foreach (System.Data.DataRow dr in dt.Rows)
                {
                    // BeginEdit and EndEdit wrap the assignment so that each row's change is
                    // applied as one edit.
                    dr.BeginEdit();
                    dr["BSICSTS"] = GLServiceConstants.BaseAccountIntercompanyType_NotIntercompany;
                    dr.EndEdit();
                }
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

        /// <summary>
        /// The lookup order is the named DataSet first and the standalone working-set entry second.
        /// The result is null when DataTableName is empty or neither source holds the table. A
        /// working-set value of the wrong type makes the cast throw InvalidCastException.
        /// </summary>
        private System.Data.DataTable GetBaseAccountsTable()
        {
            System.Data.DataTable dt = null;

            if (DataTableName == null || DataTableName.Length == 0)
            {
                // Not much to do w/o data table name so return null
                return dt;
            }

            System.Data.DataSet ds = null;

            // See if we have a DataSet
            if (DataSetName != null && DataSetName.Length > 0 &&  workingSet.Contains(DataSetName))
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
    }
}
