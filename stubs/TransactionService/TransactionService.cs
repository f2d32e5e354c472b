// Stand-in for the transaction service, the host program that loads transaction add-ins such as
// the GL add-in (005): only the interfaces and the key that the add-in uses.
using System;
using System.Data;
using Sage.AOF;
using Sage.Business.AOF;

namespace Sage.STO.TransactionService
{
    public class TransactionService
    {
        /// <summary>
        /// The session value that holds the Hashtable of the entity parameters.
        /// </summary>
        public const string EntityParametersKey = "EntityParameters";
    }

    /// <summary>
    /// A batch of the transaction service.
    /// </summary>
    public interface IBatchInformation
    {
    }

    /// <summary>
    /// An add-in that the transaction service sets up, asks for security, hands its transactions
    /// to and releases.
    /// </summary>
    public interface ITransactionServiceAddin
    {
        void Setup(string transactionAbbr, IEntityService entityService, WorkingSet sessionState);

        bool ValidateSecurity(Interop.tsAuthInterfaces.ISecurity securityManager, long taskSecurityId);

        void ProcessTransactions(DataSet operationSet, WorkingSet sessionState, IBatchInformation batch);

        void ReleaseSchema(string transactionAbbr, WorkingSet sessionState);
    }

    /// <summary>
    /// Batch handling of add-ins that keep their own batches.
    /// </summary>
    public interface ILegacyBatchManagement
    {
        void PostTransactions(WorkingSet workingSet, IBatchInformation batch);

        IBatchInformation CreateNewBatch(WorkingSet sessionState, IBatchInformation parentBatch);

        IBatchInformation CreateNewBatch(WorkingSet sessionState, string applicationOfOrigin, string sourceDescription, DateTime batchDate);
    }
}
