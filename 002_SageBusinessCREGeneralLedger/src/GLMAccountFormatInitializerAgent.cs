/*
 * Fills the account-format header row from the Sections table of the GLData DataSet in the working
 * set. The row is marked CREATED. ALEN, BSLEN and SUFLEN take the lengths of sections 1, 4 and 5
 * alone. BLEN and CLEN are running totals that also count one separator position between sections.
 * Only the first row matching each section number is used.
 */
using System;
using System.ComponentModel;

using Sage.AOF;
using Sage.Business.AOF;
using Sage.Business.AOF.Util;
using Sage.CRE.GeneralLedger.Public;

namespace Sage.Business.CRE.GeneralLedger
{
    [Category("General Ledger Business-tier Agents")]
    [Description("Initializes the GLM header with the current account format")]
    public class GLMAccountFormatInitializerAgent : Sage.AOF.Agent
    {
        public GLMAccountFormatInitializerAgent()
        {
        }
        protected override void OnActivate()
        {
            System.Data.DataSet          ds  = (System.Data.DataSet)this.workingSet.GetValue("GLData");
            System.Data.DataTable        hdr = ds.Tables[GLServiceConstants.AccountFormatTableName];
            System.Data.DataTable        sct = ds.Tables["Sections"];
            System.Data.DataRow[]        drsA  = sct.Select("SECTION=1");
            System.Data.DataRow[]        drsB  = sct.Select("SECTION=2");
            System.Data.DataRow[]        drsC  = sct.Select("SECTION=3");
            System.Data.DataRow[]        drsBS = sct.Select("SECTION=4");
            System.Data.DataRow[]        drsSF = sct.Select("SECTION=5");
            // Rows[0] needs at least one header row; an empty table throws here.
            System.Data.DataRow          hdrRow = hdr.Rows[0];

            // A-B-C--BS------
            if(hdrRow != null)
            {
                hdrRow["CREATED"] = true;
                SetLengthValueFromSectionRow(hdrRow, "ALEN", drsA);
                // For example, if section A has length 2 and B has length 3, BLEN = 2 + 1 + 3 = 6.
                // If C has length 4, CLEN = 6 + 1 + 4 = 11.
                SetLengthValueFromSectionRow(hdrRow, "BLEN", drsB, drsA);
                SetLengthValueFromSectionRow(hdrRow, "CLEN", drsC, drsB, drsA);
                SetLengthValueFromSectionRow(hdrRow, "BSLEN", drsBS);
                SetLengthValueFromSectionRow(hdrRow, "SUFLEN", drsSF);
            }
        }

        private static void SetLengthValueFromSectionRow(System.Data.DataRow row, string strCol, System.Data.DataRow[] sectionRows)
        {
            SetLengthValueFromSectionRow(row, strCol, sectionRows, null, null);
        }
        private static void SetLengthValueFromSectionRow(System.Data.DataRow row, string strCol, System.Data.DataRow[] sectionRows1, System.Data.DataRow[] sectionRows2)
        {
            SetLengthValueFromSectionRow(row, strCol, sectionRows1, sectionRows2, null);
        }
        /// <summary>
        /// Sums CSLEN from the first row of each array and adds one for each later section. A later
        /// section counts only when the running total is above zero. If the first section is
        /// missing or DBNull, the result is 0. A missing second section does not stop a third from
        /// being added. Convert.ToByte throws for lengths outside 0–255.
        /// </summary>
        private static void SetLengthValueFromSectionRow(System.Data.DataRow row, string strCol, System.Data.DataRow[] sectionRows1, System.Data.DataRow[] sectionRows2, System.Data.DataRow[] sectionRows3)
        {
            byte len = 0;

            // First definition is required
            if (sectionRows1 != null && sectionRows1.Length > 0 && System.Type.GetType("System.DBNull") != sectionRows1[0]["CSLEN"].GetType())
            {
                len += Convert.ToByte(sectionRows1[0]["CSLEN"]);
            }

            // Second definition is dependant on first
            if (len > 0 && sectionRows2 != null && sectionRows2.Length > 0 && System.Type.GetType("System.DBNull") != sectionRows2[0]["CSLEN"].GetType())
            {
                len++;
                len += Convert.ToByte(sectionRows2[0]["CSLEN"]);
            }

            // Third definition is dependant on first and second
            if (len > 0 && sectionRows3 != null && sectionRows3.Length > 0 && System.Type.GetType("System.DBNull") != sectionRows3[0]["CSLEN"].GetType())
            {
                len++;
                len += Convert.ToByte(sectionRows3[0]["CSLEN"]);
            }

            row[strCol] = len;
        }
    }
}
