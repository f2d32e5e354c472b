// Does the transaction service's part for the GL add-in (005): sets it up with the session
// parameters, checks its security, hands it one GL transaction batch, prints the recap path and
// status, and releases it.
using System;
using System.Collections;
using System.Data;
using Sage.AOF;
using Sage.Business.CRE.GeneralLedger.CommonServices;
using Sage.Business.CRE.GeneralLedger.GeneralLedgerServices;
using Sage.Messaging;
using Sage.STO.TransactionService;
using Sage.STO.TransactionServiceGLAddin;

internal static class Program
{
    private static void Main()
    {
        TaskSession session = new TaskSession(new LocalMessageBoard());
        Hashtable parameters = new Hashtable();
        parameters[GltConstants.ParamInterfaceActive] = true;
        parameters[GltConstants.ParamCreateEntries] = true;
        parameters[GltConstants.ParamPostingMethod] = GltConstants.PostingMethodManual;
        session.AddValue(TransactionService.EntityParametersKey, parameters);

        ITransactionServiceAddin addin = new GeneralLedgerAddin();
        addin.Setup(GltConstants.FileAbbr, null, session);
        // If the security check fails, Main returns before any data is built, and ReleaseSchema is
        // never called.
        if (!addin.ValidateSecurity(new Interop.tsAuthInterfaces.SecurityClass(), GltConstants.Security.MiscTransactions))
        {
            return;
        }

        DataSet transactions = new GLTransactionBuilderUpdater().BuildEntityData(null, GltConstants.TransactionServiceTypes.GltTransactions, null, parameters, session, false, false);
        GLTransactionCreatorHelper helper = new GLTransactionCreatorHelper(transactions);
        // The int returned for the batch is passed to CreateTransaction, and the int it returns is
        // passed to each CreateEntry. The amount 1250.00 is set once on the transaction, and the
        // two entries put a debit on 6100 and a credit on 1000 under it.
        int batch = helper.CreateBatch("GLT0001", "GL", "June rent", 1);
        int transaction = helper.CreateTransaction(batch, new DateTime(2026, 6, 30), "GJ", "1250.00", "Accrual");
        helper.CreateEntry(transaction, "Debit", "6100", false, "June", "", "Rent expense");
        helper.CreateEntry(transaction, "Credit", "1000", false, "June", "", "Cash");

        addin.ProcessTransactions(transactions, session, null);
        // The recap path and the results are read back from the session after ProcessTransactions.
        // A missing RecapPath prints as an empty string.
        Console.WriteLine("Recap: " + session.GetValue("RecapPath"));
        // The cast needs a CommonServiceResults under "Results". If the value is missing, reading
        // status throws a NullReferenceException.
        Console.WriteLine("Status: " + ((CommonServiceResults)session.GetValue("Results")).status);

        addin.ReleaseSchema(GltConstants.FileAbbr, session);
    }
}
