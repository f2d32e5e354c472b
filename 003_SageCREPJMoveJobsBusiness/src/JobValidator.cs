using System;
using Sage.AOF;
using System.Data;
using Sage.Logging;
using Sage.Data.AOF;

namespace Sage.CRE.PJMoveJobsBusiness
{
    internal class JobValidator : Agent
    {
        #region Constructors

        public JobValidator() { }

        #endregion

        #region Agent Implementations
        /// <summary>
        /// Called when the agent has been launched and a working set has been set.
        /// This is the entry point of the agent after the agent has been launched and the working set has been filled.
        /// </summary>
        protected override void OnActivate()
        {

            bool isValid = true;

            // The working set must hold the row under "DataRow" and the PJJobsMoveData under
            // "IMoveData"; the cast fails for any other IMoveData type.
            DataRow row = (DataRow)workingSet.GetValue("DataRow");

            // Determine if the row returned is valid, i.e. is it physically present in the sending data folder.
            try
            {
                WorkingSet ws = new WorkingSet();
                ws.AddValue("@jobID", row["JID"]);
                PJJobsMoveData md = (PJJobsMoveData)workingSet.GetValue("IMoveData");

                DataAccessor datacontext = new DataAccessor(md.Source);
                DataTable validationTable = datacontext.GetDataTable("CRE_PJ_DbCommands", "PJ_OneJob", ws);
                // Exactly one matching row counts as present; zero means the job was deleted in
                // the sending folder since it was selected, and more than one is also rejected.
                if (validationTable.Rows.Count != 1)
                {
                    isValid = false;
                }
            }
            catch (Exception e)
            {
                // Any failure of the lookup, including a missing JID column, marks the job invalid
                // instead of stopping the move, and the exception is only logged as a warning.
                isValid = false;

                StringRetriever sr = new StringRetriever();
                LogEntry le = new LogEntry();
                le.LogType = LogType.Error;
                le.Severity = LogSeverity.Warning;
                le.Task = sr.GetString(StringRetriever.ResourceName.TaskName);
                le.Message = sr.GetString(StringRetriever.ResourceName.Move_ERROR_JobValidation_LogMessage);
                le.Details = e.ToString();
                le.Create();
            }

            // Valid is always written, and ErrorMessage only when the job is rejected.
            workingSet.SetValue("Valid", isValid);

            if (!isValid)
            {
                StringRetriever sr = new StringRetriever();
                workingSet.SetValue("ErrorMessage", sr.GetString(StringRetriever.ResourceName.Error_CannotMoveDeletedJob));
            }
        }

        #endregion
    }
}
