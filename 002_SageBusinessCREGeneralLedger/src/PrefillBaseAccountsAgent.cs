/*
 * Replaces the contents of a base-accounts table with rows copied from a DataView in the working
 * set. OnActivate resolves the table by name, first inside the named data set and then as a
 * stand-alone table in the working set, and empties it. It then adds one row per view row, mapping
 * Account, Title and AccountTypeEnum into BSBASE, BSTITLE and BSTYPE and marking each as not
 * intercompany.
 */
using System;
using System.Data;
using Sage.AOF;
using Sage.CRE.GeneralLedger.Public;

namespace Sage.Business.CRE.GeneralLedger
{
    public class PrefillBaseAccountsAgent:Agent
    {
        private string _sDataViewName  = "";      // property backing field
        private string _sDataSetName   = "";      // property backing field
        private string _sDataTableName = "";      // property backing field

        public PrefillBaseAccountsAgent()
        {}

        #region properties
        public string DataViewName
        {
            get { return _sDataViewName; }
            set { _sDataViewName = value; }
        }

        public string DataSetName
        {
            get { return _sDataSetName; }
            set { _sDataSetName = value; }
        }

        public string DataTableName
        {
            get { return _sDataTableName; }
            set { _sDataTableName = value; }
        }
        #endregion properties

        #region Processing Methods
        protected override void OnActivate()
        {
            DataTable tb = GetBaseAccountsTable();
            if (tb != null)
            {
                // The table is emptied even when no view is found, so a missing view leaves it
                // empty. Rows.Clear removes rows outright rather than marking them Deleted.
                tb.Rows.Clear();
            }

            if (this.DataViewName != null && this.DataViewName.Length > 0 && this.workingSet.Contains(this.DataViewName))
            {
                DataView vw = (DataView)this.workingSet.GetValue(this.DataViewName);
                // A view present without a resolvable table adds nothing.
                if (vw != null && tb != null)
                {
                    // Indexing the view follows its current filter and sort order, so only visible
                    // rows are copied, in view order.
                    for(int i=0;i<vw.Count;i++)
                    {
                        DataRow row = tb.NewRow();
                        row.BeginEdit();
                        row["BSBASE"]  = vw[i]["Account"];
                        row["BSTITLE"] = vw[i]["Title"];
                        row["BSTYPE"]  = vw[i]["AccountTypeEnum"];
                        row["BSICSTS"] = GLServiceConstants.BaseAccountIntercompanyType_NotIntercompany;
                        row.EndEdit();

                        tb.Rows.Add(row);
                    }
                }
            }
        }
        #endregion Processing Methods

        #region Support Methods
        private DataTable GetBaseAccountsTable()
        {
            DataTable tb   = null;

            // Without a table name there is nothing to resolve, so the data-set and working-set
            // lookups are skipped.
            if (this.DataTableName == null || this.DataTableName.Length == 0)
            {
                return tb;
            }

            DataSet ds     = null;

            if (this.DataSetName != null && this.DataSetName.Length > 0 && this.workingSet.Contains(this.DataSetName))
            {
                ds = (DataSet)this.workingSet.GetValue(this.DataSetName);
            }

            if (ds != null && ds.Tables.Contains(this.DataTableName))
            {
                tb = ds.Tables[this.DataTableName];
            }

            if (tb == null && this.workingSet.Contains(this.DataTableName))
            {
                tb = (DataTable)this.workingSet.GetValue(this.DataTableName);
            }

            return tb;
        }
        #endregion Support Methods
    }
}
