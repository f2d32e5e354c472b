/*
 * Sets fiscal-period close flags on each row of the "GLDivisions" table held in the working set's
 * "GLData" data set. OnActivate finds the table and passes each row to CloseAllPriorPeriods. That
 * method sets a fixed run of PBPCL columns to true inside one BeginEdit/EndEdit pair. Nothing
 * happens when the key, the data set or the table is missing.
 */
using System;
using System.Data;
using Sage.AOF;

namespace Sage.Business.CRE.GeneralLedger
{
    public class CloseAllPriorPeriodsForPrefixABFiscalEntitiesAgent
        :Agent
    {
        public CloseAllPriorPeriodsForPrefixABFiscalEntitiesAgent()
        {}

        #region Processing Methods
        override protected void OnActivate()
        {
            if (this.workingSet.Contains("GLData"))
            {
                DataSet ds = (DataSet)this.workingSet.GetValue("GLData");

                if (ds != null && ds.Tables.Contains("GLDivisions"))
                {
                    DataTable tb = ds.Tables["GLDivisions"];

                    foreach (DataRow row in tb.Rows)
                    {
                        CloseAllPriorPeriodsForPrefixABFiscalEntitiesAgent.CloseAllPriorPeriods(row);
                    }
                }
            }
        }
        #endregion Processing Methods

        #region Support Methods
        /// <summary>
        /// PBPCL1 is never touched. PBPCL13 and PBPCL26 are left out of the fixed run and are set
        /// only when PBU13PA holds a boxed true.
        /// </summary>
        private static void CloseAllPriorPeriods(DataRow row)
        {
            row.BeginEdit();
            row["PBPCL2"]  = true;
            row["PBPCL3"]  = true;
            row["PBPCL4"]  = true;
            row["PBPCL5"]  = true;
            row["PBPCL6"]  = true;
            row["PBPCL7"]  = true;
            row["PBPCL8"]  = true;
            row["PBPCL9"]  = true;
            row["PBPCL10"] = true;
            row["PBPCL11"] = true;
            row["PBPCL12"] = true;
            row["PBPCL14"] = true;
            row["PBPCL15"] = true;
            row["PBPCL16"] = true;
            row["PBPCL17"] = true;
            row["PBPCL18"] = true;
            row["PBPCL19"] = true;
            row["PBPCL20"] = true;
            row["PBPCL21"] = true;
            row["PBPCL22"] = true;
            row["PBPCL23"] = true;
            row["PBPCL24"] = true;
            row["PBPCL25"] = true;
            // bool.Equals(true, object) resolves to the static object.Equals, so a DBNull or false
            // PBU13PA skips the two extra flags instead of throwing.
            if (bool.Equals(true,row["PBU13PA"]))
            {
                row["PBPCL13"] = true;
                row["PBPCL26"] = true;
            }
            row.EndEdit();
        }
        #endregion Support Methods
   }
}
