/*
 * Validates GL accounting dates and accounts by sending single requests through the shared
 * messaging base and returning the parsed reply status. Instance creates one validator lazily and
 * returns that same object on every later call.
 */
using System;
using System.IO;
using System.Xml;
using Sage.Business.CRE.GeneralLedger.CommonServices;
using Sage.Business.CRE.GeneralLedger.GLCommonServices;

namespace Sage.Business.CRE.GeneralLedger.GeneralLedgerServices
{
  public class GLValidator : GLCommonService
  {
    /// <summary>
    /// Created by the first Instance call; the connection info and message board it captured are
    /// kept for all later callers.
    /// </summary>
    private static GLValidator _instance;
    private bool disposed = false;

    /// <summary>
    /// Protected so that outside callers go through Instance, while subclasses can still construct
    /// one.
    /// </summary>
    protected GLValidator() : base() { }

    /// <summary>Instance of GLValidator.</summary>
    public static GLValidator Instance()
    {
      if (_instance == null)
      {
        _instance = new GLValidator();
      }

      return _instance;
    }

    /// <summary>Validates a transaction's accounting date. Uses the current system lock.</summary>
    public CommonServiceStatus ValidateAccountingDate(DateTime date, string account, ref CommonServiceResults results)
    {
      SetMtd(GlMessagingXml.ValidateAccountingDate);

      StringWriter sw = new StringWriter();
      this.writer = new XmlTextWriter(sw);

      string strDate = date.ToString("yyyy-MM-dd");

      this.writer.WriteStartElement(CommonMessagingXml.Message);
      this.writer.WriteStartElement(GlMessagingXml.ValidateAccountingDate);

      this.writer.WriteAttributeString(GlMessagingXml.Date, strDate);
      // The account is sent as the Prefix attribute of the request.
      this.writer.WriteAttributeString(GlMessagingXml.Prefix, account);

      this.writer.WriteEndElement(); // ValidateAccountingDate
      this.writer.WriteEndElement(); // Message 

      string msg = sw.ToString();
      string retxml = messageBoard.SendMessage(this.mtd.Xml, msg);

      return ProcessReturnXML(retxml, ref results);
    }

    /// <summary>Validates a transaction's account.</summary>
    public CommonServiceStatus ValidateAccount(string account, ref CommonServiceResults results)
    {
      SetMtd(GlMessagingXml.ValidateAccounts);

      StringWriter sw = new StringWriter();
      this.writer = new XmlTextWriter(sw);

      this.writer.WriteStartElement(CommonMessagingXml.Message);
      this.writer.WriteStartElement(GlMessagingXml.ValidateAccounts);

      this.writer.WriteStartElement(GlMessagingXml.Account);
      // The account is sent as the Value attribute of a single Account child.
      this.writer.WriteAttributeString(CommonMessagingXml.Value, account);
      this.writer.WriteEndElement(); // Account

      this.writer.WriteEndElement(); // Validate Accounts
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
}
