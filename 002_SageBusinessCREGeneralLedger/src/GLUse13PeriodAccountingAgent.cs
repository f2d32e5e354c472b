/*
 * Reduces four 13-period accounting usage counts from the working set into one flag. The counts
 * are control, prefix A, AB and ABC. The output key gets 1 if any present count is above zero, and
 * 0 otherwise. Absent keys are skipped.
 */
using System;
using Sage.AOF;
using Sage.CRE.GeneralLedger.Public;

namespace Sage.Business.CRE.GeneralLedger
{
    public class GLUse13PeriodAccountingAgent : Sage.AOF.Agent
    {
        public GLUse13PeriodAccountingAgent()
        {
        }

        protected override void OnActivate()
        {
            bool useIt = false;
            // Each check runs only while nothing positive has been found. After the first positive
            // count, the later keys are neither read nor converted. Convert.ToInt32 turns a null
            // value into 0; a non-numeric string throws.
            if (!useIt && workingSet.Contains(InternalGLServiceConstants.GLUses13PeriodAccounting_ControlUsage))
            {
                useIt = (Convert.ToInt32(workingSet.GetValue(InternalGLServiceConstants.GLUses13PeriodAccounting_ControlUsage)) > 0);
            }
            if (!useIt && workingSet.Contains(InternalGLServiceConstants.GLUses13PeriodAccounting_PrefixAUsage))
            {
                useIt = (Convert.ToInt32(workingSet.GetValue(InternalGLServiceConstants.GLUses13PeriodAccounting_PrefixAUsage)) > 0);
            }
            if (!useIt && workingSet.Contains(InternalGLServiceConstants.GLUses13PeriodAccounting_PrefixABUsage))
            {
                useIt = (Convert.ToInt32(workingSet.GetValue(InternalGLServiceConstants.GLUses13PeriodAccounting_PrefixABUsage)) > 0);
            }
            if (!useIt && workingSet.Contains(InternalGLServiceConstants.GLUses13PeriodAccounting_PrefixABCUsage))
            {
                useIt = (Convert.ToInt32(workingSet.GetValue(InternalGLServiceConstants.GLUses13PeriodAccounting_PrefixABCUsage)) > 0);
            }

            //All usages digested, is now decided: put the result into the working set output parameter
            this.workingSet.SetValue(InternalGLServiceConstants.GLUses13PeriodAccountingSummarized_Usage, (useIt?1:0));
        }
    }
}
