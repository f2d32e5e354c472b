/*
 * Builds a display description for the job row in the working set by joining a fixed prefix, JNUM
 * and JDESC with spaces.
 */
using Sage.AOF;
using System.Data;

namespace Sage.CRE.PJMoveJobsBusiness
{
    internal class pjJobTableDescriptor : Agent
    {
        #region Agent Implementations

        protected override void OnActivate()
        {
            DataRow row = (DataRow)workingSet.GetValue("DataRow");

            string description = string.Format("{0} {1} {2}", "[16I]", row["JNUM"], row["JDESC"]);
            workingSet.SetValue("Description", description);
        }

        #endregion
    }
}
