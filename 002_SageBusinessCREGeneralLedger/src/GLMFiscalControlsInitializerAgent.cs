/*
 * On activation, sets PERCODE to 1 in the first row of the fiscal controls table of the GLData
 * DataSet. A missing DataSet, table or row throws.
 */
using Sage.AOF;
using Sage.Business.AOF;
using Sage.Business.AOF.Util;
using Sage.CRE.GeneralLedger.Public;

namespace Sage.Business.CRE.GeneralLedger 
{
    public class GLMFiscalControlsInitializerAgent : Sage.AOF.Agent
    {
        public GLMFiscalControlsInitializerAgent()
        {
        }
        protected override void OnActivate()
        {
            System.Data.DataSet ds = (System.Data.DataSet)this.workingSet.GetValue("GLData");
            System.Data.DataTable dt = ds.Tables[GLServiceConstants.FiscalControlsTableName];
            System.Data.DataRow dr = dt.Rows[0];
            dr["PERCODE"] = 1;
        }
    }
}
