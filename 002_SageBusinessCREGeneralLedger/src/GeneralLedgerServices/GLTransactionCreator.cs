/*
 * Posts GL transactions through the messaging board. GLTransactionCreatorHelper fills a
 * caller-supplied DataSet with batch, transaction and entry rows and links them by generated
 * integer ids; GLTransaction names those tables and columns. GLTransactionCreator walks the same
 * DataSet batch by batch, selects each batch's transactions and each transaction's entries by
 * those ids, and writes them as nested XML. It then sends the XML and reads the recap path and
 * status from the reply. ReserveResources and ReleaseResources send short post requests that carry
 * only their own options.
 */
using System;
using System.Linq;
using System.Data;
using System.IO;
using System.Xml;
using Sage.Business.CRE.GeneralLedger.CommonServices;
using Sage.Business.CRE.GeneralLedger.GLCommonServices;

namespace Sage.Business.CRE.GeneralLedger.GeneralLedgerServices
{
  /// <summary>
  /// Counters start at zero for each helper, so ids are unique only among rows made by one helper;
  /// rows from two helpers in one DataSet would share ids, and the creator's Select filters would
  /// match both.
  /// </summary>
  public class GLTransactionCreatorHelper
  {
    /// <summary>
    /// The caller's DataSet, which must already contain Batch, Transaction and Entry tables with
    /// the named columns; rows are added to it directly.
    /// </summary>
    private DataSet _glTran;
    
    private int batchAutoId = 0;
    private int tranAutoId = 0;

    public GLTransactionCreatorHelper(DataSet glTransaction)
    {
      _glTran = glTransaction;
    }

    public int CreateBatch(string batchId, string applicationOfOrigin, string description, int batchSource)
    {
      // Post-increment: the first batch gets 0 and the next gets 1.
      int batAutoId = batchAutoId++;

      DataRow row = _glTran.Tables[GLTransaction.BatchTable.Name].NewRow();

      row[GLTransaction.BatchTable.Columns.BatchAutoId] = batAutoId;
      row[GLTransaction.BatchTable.Columns.BatchId] = batchId;
      row[GLTransaction.BatchTable.Columns.ApplicationOfOrigin] = applicationOfOrigin;
      row[GLTransaction.BatchTable.Columns.Description] = description;
      row[GLTransaction.BatchTable.Columns.BatchSource] = batchSource;

      _glTran.Tables[GLTransaction.BatchTable.Name].Rows.Add(row);


      return batAutoId;
    }

    /// <summary>
    /// The batchAutoId parameter hides the field of the same name; the value stored is the caller's
    /// id, normally one returned by CreateBatch.
    /// </summary>
    public int CreateTransaction(int batchAutoId, DateTime accountingDate, string journal, string amount, string accountingMethod)
    {
      // The local hides the field; this.tranAutoId++ hands out 0, 1, 2 and so on across all
      // batches of this helper, so transaction ids never repeat between batches.
      int tranAutoId = this.tranAutoId++;
      DataRow row = _glTran.Tables[GLTransaction.TransactionTable.Name].NewRow();

      row[GLTransaction.TransactionTable.Columns.BatchAutoId] = batchAutoId;
      row[GLTransaction.TransactionTable.Columns.TransactionAutoId] = tranAutoId;
      row[GLTransaction.TransactionTable.Columns.AccountingDate] = accountingDate;
      row[GLTransaction.TransactionTable.Columns.Journal] = journal;
      row[GLTransaction.TransactionTable.Columns.Amount] = amount;
      row[GLTransaction.TransactionTable.Columns.AccountingMethod] = accountingMethod;

      _glTran.Tables[GLTransaction.TransactionTable.Name].Rows.Add(row);

      return tranAutoId;
    }

    /// <summary>
    /// tranId should be a value from CreateTransaction; entryType becomes the XML element name when
    /// the creator serializes the entry.
    /// </summary>
    public void CreateEntry(int tranId, string entryType, string account, Boolean summary, string ref1, string ref2, string description)
    {
      DataRow row = _glTran.Tables[GLTransaction.EntryTable.Name].NewRow();

      row[GLTransaction.EntryTable.Columns.TransactionAutoId] = tranId;
      row[GLTransaction.EntryTable.Columns.TransactionType] = entryType;
      row[GLTransaction.EntryTable.Columns.Account] = account;
      // Stored as text so that the creator can write it unchanged as an attribute value.
      row[GLTransaction.EntryTable.Columns.Summary] = (summary) ? "true" : "false";
      row[GLTransaction.EntryTable.Columns.Reference1] = ref1;
      row[GLTransaction.EntryTable.Columns.Reference2] = ref2;
      row[GLTransaction.EntryTable.Columns.Description] = description;

      _glTran.Tables[GLTransaction.EntryTable.Name].Rows.Add(row);
    }
  }    

  /// <summary>
  /// Each public request replaces the inherited writer and descriptor, so an instance builds one
  /// request at a time.
  /// </summary>
  public class GLTransactionCreator : GLCommonService
  {
    private bool disposed = false;
    /// <summary>
    /// Set by Process and read by the private serializing methods during that call.
    /// </summary>
    private DataSet _glTran;

    public CommonServiceStatus ReserveResources(Boolean interfaceActive, Boolean createEntries, string postingMethod, ref CommonServiceResults results)
    {
      // All three requests use the Post message id; the child element written under Post selects
      // the operation.
      SetMtd(GlMessagingXml.Post);

      StringWriter sw = new StringWriter();
      this.writer = new XmlTextWriter(sw);

      this.writer.WriteStartElement(CommonMessagingXml.Message);
      this.writer.WriteStartElement(GlMessagingXml.Post);

      this.writer.WriteStartElement(GlMessagingXml.ReserveResources);
      // Booleans are sent as lowercase true or false text.
      this.writer.WriteAttributeString(GlMessagingXml.InterfaceActive, (interfaceActive) ? "true" : "false");
      this.writer.WriteAttributeString(GlMessagingXml.CreateEntries, (createEntries) ? "true" : "false");
      this.writer.WriteAttributeString(GlMessagingXml.PostingMethod, postingMethod);
      this.writer.WriteEndElement(); // ReserveResources

      this.writer.WriteEndElement(); // Post 
      this.writer.WriteEndElement(); // Message 

      string msg = sw.ToString();
      // SendMessage takes the descriptor XML and the request text and returns the reply XML that
      // is parsed below.
      string retxml = messageBoard.SendMessage(this.mtd.Xml, msg);

      return ProcessReturnXML(retxml, ref results);
    }

    public CommonServiceStatus Process(DataSet glTransaction, ref CommonServiceResults results, out string recapPath)
    {
      recapPath = "";
      
      _glTran = glTransaction;

      SetMtd(GlMessagingXml.Post);

      StringWriter sw = new StringWriter();
      this.writer = new XmlTextWriter(sw);

      DataTable dtBatch = _glTran.Tables[GLTransaction.BatchTable.Name];
      // Each batch row writes its own Message element, so two batches produce two consecutive
      // Message elements in one string, and a DataSet with no batch rows sends an empty string.
      foreach (DataRow batchRow in dtBatch.Rows)
      {
        _ProcessBatchRow(batchRow);
      }

      string msg = sw.ToString();
      string retxml = messageBoard.SendMessage(this.mtd.Xml, msg);

      // The recap path is read before the status is parsed and stored in results; ProcessReturnXML
      // does not touch recapPath.
      recapPath = GetRecapPath(retxml);
      results.recapPath = recapPath;

      return ProcessReturnXML(retxml, ref results);
    }

    public CommonServiceStatus ReleaseResources(ref CommonServiceResults results)
    {
      SetMtd(GlMessagingXml.Post);

      StringWriter sw = new StringWriter();
      this.writer = new XmlTextWriter(sw);

      this.writer.WriteStartElement(CommonMessagingXml.Message);
      this.writer.WriteStartElement(GlMessagingXml.Post);

      this.writer.WriteStartElement(GlMessagingXml.ReleaseResources);
      this.writer.WriteEndElement(); // ReleaseResources

      this.writer.WriteEndElement(); // Post 
      this.writer.WriteEndElement(); // Message 

      string msg = sw.ToString();
      string retxml = messageBoard.SendMessage(this.mtd.Xml, msg);

      return ProcessReturnXML(retxml, ref results);
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Every column is read with ToString, so a DBNull value is written as an empty attribute.
    /// </summary>
    private void _ProcessBatchRow(DataRow batchRow)
    {
      string batchId = batchRow[GLTransaction.BatchTable.Columns.BatchId].ToString();
      string applicationOfOrigin = batchRow[GLTransaction.BatchTable.Columns.ApplicationOfOrigin].ToString();
      string description = batchRow[GLTransaction.BatchTable.Columns.Description].ToString();
      string batchSource = batchRow[GLTransaction.BatchTable.Columns.BatchSource].ToString();
      string batchAutoId = batchRow[GLTransaction.BatchTable.Columns.BatchAutoId].ToString();

      this.writer.WriteStartElement(CommonMessagingXml.Message);
      this.writer.WriteStartElement(GlMessagingXml.Post);

      this.writer.WriteStartElement(GlMessagingXml.Process);
      this.writer.WriteStartElement(GlMessagingXml.Batch);

      this.writer.WriteAttributeString(GlMessagingXml.BatchId, batchId);
      this.writer.WriteAttributeString(GlMessagingXml.ApplicationOfOrigin, applicationOfOrigin);
      this.writer.WriteAttributeString(CommonMessagingXml.Description, description);
      this.writer.WriteAttributeString(GlMessagingXml.BatchSource, batchSource);

      // Transactions are written inside the open Batch element, so this call must come before the
      // closing WriteEndElement calls.
      _ProcessTransactions(batchAutoId);

      this.writer.WriteEndElement(); // batch
      this.writer.WriteEndElement(); // process
      this.writer.WriteEndElement(); // post
      this.writer.WriteEndElement(); // message
    }

    private void _ProcessTransactions(string batchAutoId)
    {
      DataTable dtTran = _glTran.Tables[GLTransaction.TransactionTable.Name];
      // Builds a DataTable filter such as BatchAutoId = 0; the id is numeric text, so it needs no
      // quotes.
      string condition = string.Format("{0} = {1}", GLTransaction.TransactionTable.Columns.BatchAutoId, batchAutoId);
      DataRow[] tranRows = dtTran.Select(condition);

      this.writer.WriteStartElement(GlMessagingXml.TransactionList);

      foreach (DataRow tranRow in tranRows)
      {
        _ProcessTranRow(tranRow);
      }

      this.writer.WriteEndElement(); // transaction list
    }

    private void _ProcessTranRow(DataRow tranRow)
    {
      // The cast needs a DateTime; a DBNull or any other type throws InvalidCastException.
      DateTime accountingDate = (DateTime)tranRow[GLTransaction.TransactionTable.Columns.AccountingDate];
      // Formatted as year-month-day with hyphens, the same format ValidateAccountingDate sends.
      string strDate = accountingDate.ToString("yyyy-MM-dd");
      string journal = tranRow[GLTransaction.TransactionTable.Columns.Journal].ToString();
      string amount = tranRow[GLTransaction.TransactionTable.Columns.Amount].ToString();
      string accountingMethod = tranRow[GLTransaction.TransactionTable.Columns.AccountingMethod].ToString();
      string transactionAutoId = tranRow[GLTransaction.TransactionTable.Columns.TransactionAutoId].ToString();

      DataTable dtEntry = _glTran.Tables[GLTransaction.EntryTable.Name];
      // Uses the same filter form as for batches, keyed on the transaction id.
      string condition = string.Format("{0} = {1}", GLTransaction.EntryTable.Columns.TransactionAutoId, transactionAutoId);
      DataRow[] entryRows = dtEntry.Select(condition);

      // The attributes must be written before the entry children, because XmlTextWriter accepts
      // attributes only while the start tag is open.
      this.writer.WriteStartElement(GlMessagingXml.Transaction);
      
      this.writer.WriteAttributeString(GlMessagingXml.AccountingDate, strDate);
      this.writer.WriteAttributeString(GlMessagingXml.Journal, journal);
      this.writer.WriteAttributeString(GlMessagingXml.Amount, amount);
      this.writer.WriteAttributeString(GlMessagingXml.AccountingMethod, accountingMethod);

      foreach (DataRow entryRow in entryRows)
      {
        _ProcessEntries(entryRow);
      }

      this.writer.WriteEndElement(); // transaction
    }

    private void _ProcessEntries(DataRow entryRow)
    {
      // The element name is the entry's TransactionType value, so that column must hold a valid
      // XML name or the writer throws.
      this.writer.WriteStartElement(entryRow[GLTransaction.EntryTable.Columns.TransactionType].ToString());

      this.writer.WriteAttributeString(GlMessagingXml.Account, entryRow[GLTransaction.EntryTable.Columns.Account].ToString());
      this.writer.WriteAttributeString(GlMessagingXml.Summary, entryRow[GLTransaction.EntryTable.Columns.Summary].ToString());
      this.writer.WriteAttributeString(GlMessagingXml.Reference1, entryRow[GLTransaction.EntryTable.Columns.Reference1].ToString());
      this.writer.WriteAttributeString(GlMessagingXml.Reference2, entryRow[GLTransaction.EntryTable.Columns.Reference2].ToString());
      this.writer.WriteAttributeString(CommonMessagingXml.Description, entryRow[GLTransaction.EntryTable.Columns.Description].ToString());

      this.writer.WriteEndElement();
    }

    private void Dispose(bool disposing)
    {
      // Check to see if Dispose has already been called.
      if (disposed.Equals(false))
      {
      }

      // Indicate that the instance has been disposed.
      disposed = true;
    }
  }

  /// <summary>
  /// Central names for the DataSet tables and columns shared by the helper and the creator; private
  /// constructors keep these classes from being instantiated.
  /// </summary>
  public sealed class GLTransaction
  {
    private GLTransaction()
    {
    }

    public sealed class BatchTable
    {
      private BatchTable()
      {
      }

      public static string Name
      {
        get
        {
          return "Batch";
        }
      }

      public sealed class Columns
      {
        private Columns()
        {
        }

        public static string BatchAutoId
        {
          get
          {
            return "BatchAutoId";
          }
        }

        public static string BatchId
        {
          get
          {
            return "BatchId";
          }
        }

        public static string ApplicationOfOrigin
        {
          get
          {
            return "ApplicationOfOrigin";
          }
        }

        public static string Description
        {
          get
          {
            return "Description";
          }
        }

        public static string BatchSource
        {
          get
          {
            return "BatchSource";
          }
        }
      }
    }

    public sealed class TransactionTable
    {
      private TransactionTable()
      {
      }

      public static string Name
      {
        get
        {
          return "Transaction";
        }
      }

      public sealed class Columns
      {
        private Columns()
        {
        }

        /// <summary>
        /// Same name as the batch table's id column, which links each transaction to its batch.
        /// </summary>
        public static string BatchAutoId
        {
          get
          {
            return "BatchAutoId";
          }
        }

        public static string TransactionAutoId
        {
          get
          {
            return "TransactionAutoId";
          }
        }

        public static string AccountingDate
        {
          get
          {
            return "AccountingDate";
          }
        }

        public static string Journal
        {
          get
          {
            return "Journal";
          }
        }

        public static string Amount
        {
          get
          {
            return "Amount";
          }
        }

        public static string AccountingMethod
        {
          get
          {
            return "AccountingMethod";
          }
        }
      }
    }

    public sealed class EntryTable
    {
      private EntryTable()
      {
      }

      public static string Name
      {
        get
        {
          return "Entry";
        }
      }

      public sealed class Columns
      {
        private Columns()
        {
        }

        /// <summary>
        /// Matches the transaction table's id column and links each entry to its transaction.
        /// </summary>
        public static string TransactionAutoId
        {
          get
          {
            return "TransactionAutoId";
          }
        }

        public static string TransactionType
        {
          get
          {
            return "TransactionType";
          }
        }

        public static string Account
        {
          get
          {
            return "Account";
          }
        }

        public static string Summary
        {
          get
          {
            return "Summary";
          }
        }

        public static string Reference1
        {
          get
          {
            return "Reference1";
          }
        }

        public static string Reference2
        {
          get
          {
            return "Reference2";
          }
        }

        public static string Description
        {
          get
          {
            return "Description";
          }
        }
      }
    }
  }
}
