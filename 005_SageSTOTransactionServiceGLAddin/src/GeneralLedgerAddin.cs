using System;
using System.Collections;
using System.Data;

using Sage.AOF;
using Sage.Business.AOF;
using Sage.Diagnostics;
using Sage.STO.TransactionService;
using Sage.Business.CRE.GeneralLedger.CommonServices;
using GeneralLedgerServices = Sage.Business.CRE.GeneralLedger.GeneralLedgerServices;


namespace Sage.STO.TransactionServiceGLAddin
{
	/// <summary>
	/// Transaction service add-in for general ledger transactions.
	/// </summary>
	public class GeneralLedgerAddin : ITransactionServiceAddin, ILegacyBatchManagement
	{
		/// <summary>
		/// Setup the resources required to process a general ledger transactions batch.
		/// </summary>
		public void Setup(string transactionAbbr, Sage.Business.AOF.IEntityService entityService, 
			WorkingSet sessionState)
		{
			// Setup must run before ProcessTransactions and ReleaseSchema, which read the creator
			// back from the session under this same key.
			ArgumentValidator.ValidateNonNullReference( sessionState, "sessionState", 
				"GeneralLedgerAddin:Setup" );
			GeneralLedgerServices.GLTransactionCreator GltTransactionCreator = 
				new GeneralLedgerServices.GLTransactionCreator();

			sessionState.AddValue( "GLTransactionCreator", 
				GltTransactionCreator );

			CommonServiceResults Results = new CommonServiceResults();

			// Stays true if the parameter table is absent or its InterfaceActive entry is missing
			// or not a bool, because any exception is swallowed below.
			bool InterfaceActive = true;		// Assume it's active
			try
			{
				InterfaceActive = (bool)((Hashtable)sessionState.GetValue(
					TransactionService.TransactionService.EntityParametersKey))[GltConstants.ParamInterfaceActive];
			}
			catch ( Exception )
			{
				// do nothing
			}

			// Unlike InterfaceActive, these two reads are unguarded: a missing CreateEntries entry
			// makes the unboxing throw, and a missing PostingMethod passes null on.
			bool CreateEntries = (bool)((Hashtable)sessionState.GetValue(
				TransactionService.TransactionService.EntityParametersKey))[GltConstants.ParamCreateEntries];
			string PostingMethod = (string)((Hashtable)sessionState.GetValue(
				TransactionService.TransactionService.EntityParametersKey))[GltConstants.ParamPostingMethod];

			// Results is passed by ref so the reservation outcome can be reported to the session
			// below.
			GltTransactionCreator.ReserveResources( InterfaceActive, CreateEntries, PostingMethod, ref Results );

			// Send results back to user in affect
			GltTransactionCreator.ProcessStatus( sessionState as TaskSession, Results );
		}

		/// <summary>
		/// Validates the security.
		/// </summary>
		/// <param name="securityManager">The security manager.</param>
		/// <param name="taskSecurityId">The task security id.</param>
		/// <returns></returns>
		public bool ValidateSecurity(Interop.tsAuthInterfaces.ISecurity securityManager, long taskSecurityId)
		{
			// Any non-null security manager is accepted; taskSecurityId is not consulted.
			ArgumentValidator.ValidateNonNullReference( securityManager, "securityManager", 
				"GeneralLedgerAddin:ValidateSecurity" );

			return true;
		}

		/// <summary>
		/// Processes the transaction.
		/// </summary>
		/// <param name="operationSet">The operation set.</param>
		/// <param name="sessionState">State of the session.</param>
		/// <param name="batch">The batch.</param>
		public void ProcessTransactions(DataSet operationSet, 
			WorkingSet sessionState, IBatchInformation batch)
		{
			ArgumentValidator.ValidateNonNullReference( operationSet, "operationSet", 
				"GeneralLedgerAddin:ProcessTransaction" );
			ArgumentValidator.ValidateNonNullReference( sessionState, "sessionState", 
				"GeneralLedgerAddin:ProcessTransaction" );

			// Reuses the creator stored by Setup, so resources reserved there apply to this batch.
			GeneralLedgerServices.GLTransactionCreator GltTransactionCreator = 
				(GeneralLedgerServices.GLTransactionCreator)sessionState.GetValue( 
				"GLTransactionCreator" );

			CommonServiceResults Results = new CommonServiceResults();

			string strRecapReportPath = "";
			GltTransactionCreator.Process( operationSet, ref Results, out strRecapReportPath );

			// Stored in the session so the recap report path and results are available after this
			// call returns.
			sessionState.AddValue( "RecapPath", strRecapReportPath );
			sessionState.AddValue( "Results", Results );

			// Send results back to user in affect if appropriate
			GltTransactionCreator.ProcessStatus( sessionState as TaskSession, Results );
		}

		/// <summary>
		/// Posts finished batch that is not processed
		/// </summary>
		public void PostTransactions( WorkingSet workingSet, IBatchInformation batch )
		{
		}

		/// <summary>
		/// Releases any resources reserved during the set up.
		/// </summary>
		/// <param name="sessionState"></param>
		public void ReleaseSchema( string transactionAbbr, WorkingSet sessionState )
		{
			ArgumentValidator.ValidateNonNullReference( sessionState, "sessionState", 
				"GeneralLedgerAddin:ReleaseSchema" );

			GeneralLedgerServices.GLTransactionCreator GltTransactionCreator = 
				(GeneralLedgerServices.GLTransactionCreator)sessionState.GetValue( 
				"GLTransactionCreator" );

			CommonServiceResults Results = new CommonServiceResults();

			// Releases what Setup reserved on this same instance.
			GltTransactionCreator.ReleaseResources( ref Results );

			// Send results back to user in affect
			GltTransactionCreator.ProcessStatus( sessionState as TaskSession, Results );
		}

		/// <summary>
		/// Creates new batch.
		/// </summary>
		/// <param name="sessionState"></param>
		/// <param name="parentBatch"></param>
		/// <returns></returns>
		public IBatchInformation CreateNewBatch(Sage.AOF.WorkingSet sessionState, Sage.STO.TransactionService.IBatchInformation parentBatch)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		/// <summary>
		/// Creates new batch.
		/// </summary>
		/// <param name="sessionState"></param>
		/// <param name="applicationOfOrigin"></param>
		/// <param name="sourceDescription"></param>
		/// <param name="batchDate"></param>
		/// <returns></returns>
		public IBatchInformation CreateNewBatch( WorkingSet sessionState, 
			string applicationOfOrigin, string sourceDescription, DateTime batchDate )
		{
			throw new Exception("The method or operation is not implemented.");
		}
	}
}
