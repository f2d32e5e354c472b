/*
 * Builds an empty GL transaction DataSet with batch, transaction and entry tables whose columns
 * are defined here. It ignores every input except entityName, which becomes the DataSet's name.
 * UpdateEntity does nothing, so changes made to the built DataSet are not saved through this
 * class. The tables share BatchAutoId and TransactionAutoId columns, but no keys or relations are
 * declared, so nothing enforces those links.
 */
using System;
using System.Collections;
using System.Data;

using Sage.Business.AOF;
using Sage.AOF;

namespace Sage.Business.CRE.GeneralLedger.GeneralLedgerServices
{
	public class GLTransactionBuilderUpdater : IEntityBuilder, IEntityUpdater 
	{
		//
		//	BuildEntityData Implementation
		//		
		public DataSet BuildEntityData(IEntityService entityService, string entityName, string operationSet, Hashtable parameters, WorkingSet sessionState, bool readOnly, bool useLocks)
		{
			// Each call returns a new DataSet, so callers never share rows.
			DataSet ds = _GetEntity();
			ds.DataSetName = entityName;
			return ds;
		}

		//
		//	Update Entity Implementation
		//		
		public void UpdateEntity(IEntityService entityService, DataSet entity, Hashtable parameters)
		{
		}

		private DataSet _GetEntity()
		{
			DataSet ds = new DataSet();

			DataTable batch = new DataTable(GLTransaction.BatchTable.Name);
			// Columns added without a type are strings, which includes Amount. The short ID
			// columns cap values at 32767.
			batch.Columns.Add(GLTransaction.BatchTable.Columns.BatchAutoId, typeof(short));
			batch.Columns.Add(GLTransaction.BatchTable.Columns.BatchId);
			batch.Columns.Add(GLTransaction.BatchTable.Columns.ApplicationOfOrigin);
			batch.Columns.Add(GLTransaction.BatchTable.Columns.Description);
			batch.Columns.Add(GLTransaction.BatchTable.Columns.BatchSource, typeof(short));
			ds.Tables.Add(batch);

			DataTable transaction = new DataTable(GLTransaction.TransactionTable.Name);
			// BatchAutoId ties a transaction row to its batch row, and TransactionAutoId in the
			// entry table ties entries to their transaction; nothing checks either link.
			transaction.Columns.Add(GLTransaction.TransactionTable.Columns.BatchAutoId, typeof(short));
			transaction.Columns.Add(GLTransaction.TransactionTable.Columns.TransactionAutoId, typeof(short));
			transaction.Columns.Add(GLTransaction.TransactionTable.Columns.AccountingDate, typeof(DateTime));
			transaction.Columns.Add(GLTransaction.TransactionTable.Columns.Journal);			
			transaction.Columns.Add(GLTransaction.TransactionTable.Columns.Amount);			
			transaction.Columns.Add(GLTransaction.TransactionTable.Columns.AccountingMethod);
			ds.Tables.Add(transaction);

			DataTable entry = new DataTable(GLTransaction.EntryTable.Name);
			entry.Columns.Add(GLTransaction.EntryTable.Columns.TransactionAutoId, typeof(short));
			entry.Columns.Add(GLTransaction.EntryTable.Columns.TransactionType);
			entry.Columns.Add(GLTransaction.EntryTable.Columns.Account);			
			entry.Columns.Add(GLTransaction.EntryTable.Columns.Summary);
			entry.Columns.Add(GLTransaction.EntryTable.Columns.Reference1);
			entry.Columns.Add(GLTransaction.EntryTable.Columns.Reference2);
			entry.Columns.Add(GLTransaction.EntryTable.Columns.Description);			
			ds.Tables.Add(entry);
			
			return ds;
		}
	}
}
