/*
 * Sends GL requests through a message board and turns the XML replies into status results, errors
 * and warnings. A subclass constructor supplies a routing catalog, license name and license id,
 * and the constructor then captures the current accounting connection. Before each request a
 * subclass calls SetMtd, which creates the board on first use and fills the message type
 * descriptor with the connection's database, license and user credentials. The subclass writes its
 * request into the shared writer, sends it, and passes the reply to ProcessReturnXML, which fills
 * a CommonServiceResults. ProcessStatus then either reports an error to the session and throws, or
 * sends a warning on and returns.
 */
using System;
using System.Xml;
using Sage.Messaging;
using System.Data;

namespace Sage.Business.CRE.GeneralLedger.CommonServices
{
  /// <summary>Base class of all GL / GL Setup Central Messaging / Services classes.</summary>
  public class CommonService
  {
    /// <summary>
    /// Accounting connection read once by _Init at construction; it supplies the data folder, user
    /// id and encrypted password for descriptors, and the connection for the data accessor.
    /// </summary>
    private Sage.Data.CRE.AccountingConnectionInfo _info;
    private string _dataFolder;

    protected Sage.Messaging.IMessageBoard messageBoard;
    [System.CLSCompliant(false)]
    protected Sage.Messaging.MessageTypeDescriptor mtd;
    /// <summary>
    /// Each request replaces this with a new XmlTextWriter over a fresh StringWriter, so it holds
    /// only the request currently being built.
    /// </summary>
    protected System.Xml.XmlTextWriter writer;

    /// <summary>
    /// Attribute values are single-quoted, so SetMtd escapes every argument before formatting; an
    /// unescaped apostrophe or ampersand in a value would otherwise break the descriptor XML.
    /// </summary>
    private const string _mtdMessageTemplate = @"<MessageTypeDescriptor MessageId='{0}' MustHaveTarget='true'><DataConnection URL= '{1}'/><LibraryLicense Name='{2}' ID='{3}'/><Security UID='{4}' Password='{5}'/></MessageTypeDescriptor>";
    /// <summary>
    /// Set by InitMessageBoard so that the board is created at most once per instance.
    /// </summary>
    private bool _messageBoardInitialized = false;
    private Sage.Data.AOF.DataAccessor _dataAccessor = null;
    /// <summary>
    /// Session from the latest ProcessStatus call; the error and warning handlers report through
    /// it.
    /// </summary>
    private Sage.AOF.TaskSession _session;
    private string _libraryLicenseName;
    private string _libraryLicenseId;
    private string _routingCatalog;

    /// <summary>Determines whether an exception should be generated based on a CommonServiceResults and generates the exception if applicable. If status is warning a warning will be sent along.</summary>
    public void ProcessStatus(Sage.AOF.TaskSession session, CommonServiceResults results, System.Data.DataColumnChangeEventArgs e)
    {
      // The session is stored first because the handlers below read it from the field. On Error
      // this sends a validation and throws a RowColumnException tied to e's row and column; on
      // Warning it sends an informational one and returns; any other status, or null results, does
      // nothing.
      this._session = session;

      if (results != null)
      {
        // handle error messages.
        switch (results.status)
        {
          case CommonServiceStatus.Error:
            _HandleError(e, results);
            break;

          case CommonServiceStatus.Warning:
            _HandleWarning(e, results);
            break;

          default:
            break;
        }


      }
    }

    /// <summary>
    /// Same flow as the overload above, but builds plain Exceptions that carry only the joined
    /// message text, for callers that have no changed column.
    /// </summary>
    public void ProcessStatus(Sage.AOF.TaskSession session, CommonServiceResults results)
    {
      this._session = session;

      if (results != null)
      {
        // handle error messages.
        switch (results.status)
        {
          case CommonServiceStatus.Error:
            _HandleError(results);
            break;

          case CommonServiceStatus.Warning:
            _HandleWarning(results);
            break;

          default:
            break;
        }


      }
    }

    protected CommonService(string routingCatalog, string libraryLicenseName, string libraryLicenseId)
    {
      this._routingCatalog = routingCatalog;
      this._libraryLicenseName = libraryLicenseName;
      this._libraryLicenseId = libraryLicenseId;

      // Reads the current accounting connection once; the fields it sets are not refreshed later.
      _Init();
    }

    protected void InitMessageBoard()
    {
      if (_messageBoardInitialized == false)
      {
        string xmlPath = Sage.Configuration.Paths.ConfigSubFolder(@"RoutingCatalogs");
        // Plain concatenation, so any separator between folder and file must come from one of the
        // two strings; the GL catalog name supplies a leading backslash.
        string path = xmlPath + this._routingCatalog;
        //don't chage the input variable "_routingCatalog", becauase UI code is call this method multiple times.
        messageBoard = Sage.Messaging.MessageBoardFactory.CreateMessageBoardFromCatalogFile(path);

        _messageBoardInitialized = true;
      }
    }

    protected Sage.Data.AOF.DataAccessor GetDataAccessor()
    {
      // Created on the first call and reused afterwards, always over the connection info captured
      // at construction.
      if (_dataAccessor == null)
      {
        _dataAccessor = new Sage.Data.AOF.DataAccessor(_info);
      }

      return _dataAccessor;
    }

    protected void SetMtd(string messageId)
    {
      // Subclasses send through messageBoard right after SetMtd, so setting a descriptor also
      // makes sure the board exists.
      InitMessageBoard();

      mtd = new MessageTypeDescriptor(messageId);

      // Placeholders in order: message id, database folder, license name, license id, user id and
      // encrypted password, each escaped for the XML attribute.
      string mtdModified = string.Format(_mtdMessageTemplate, Array.ConvertAll(new string[] { messageId, this._dataFolder, this._libraryLicenseName, this._libraryLicenseId, _info.UserId, _info.EncryptedPassword }, System.Security.SecurityElement.Escape));

      // Subclasses pass mtd.Xml to SendMessage, so this string is what identifies and routes the
      // request.
      mtd.Xml = mtdModified;

    }

    protected CommonServiceStatus ProcessReturnXML(string retxml, ref CommonServiceResults results)
    {
      // Status and both message lists are reset first, so a reused results object carries nothing
      // over from an earlier reply; results and its lists must be non-null.
      results.status = CommonServiceStatus.OK;
      results.errorMessages.Clear();
      results.warningMessages.Clear();

      XmlDocument xmldoc = new XmlDocument();
      xmldoc.XmlResolver = null;
      // With XmlResolver null, loading resolves no external resources; malformed reply text throws
      // XmlException here.
      xmldoc.LoadXml(retxml);
      MessageResponseCollection mrc = new MessageResponseCollection(retxml);

      XmlNode rootNode = xmldoc.SelectSingleNode("//" + CommonMessagingXml.MessageResponse);
      // The reply must contain a MessageResponse element with a Status attribute; if either is
      // missing, the member access throws NullReferenceException.
      string responseStatus = rootNode.Attributes.GetNamedItem(CommonMessagingXml.Status).Value;

      if (responseStatus == CommonMessagingXml.Failed)
      {
        // errors
        results.status = CommonServiceStatus.Error;
        results.allErrorsString = "";
        rootNode = xmldoc.SelectSingleNode("//" + CommonMessagingXml.Errors);
        if (rootNode != null)
        {
          // Each child of Errors becomes one message built from its code and message attributes; a
          // child missing either attribute throws.
          for (XmlNode xmlNode = rootNode.FirstChild; xmlNode != null; xmlNode = xmlNode.NextSibling)
          {
            CommonServiceMessage msg = new CommonServiceMessage();

            msg.code = xmlNode.Attributes.GetNamedItem(CommonMessagingXml.Code).Value;
            msg.message = xmlNode.Attributes.GetNamedItem(CommonMessagingXml.Message).Value;

            results.errorMessages.Add(msg);

            // Texts are joined with carriage returns: errors A then B give A\rB.
            if (xmlNode != rootNode.FirstChild)
            {
              results.allErrorsString += "\r";
            }
            results.allErrorsString += xmlNode.Attributes.GetNamedItem(CommonMessagingXml.Message).Value;
          }
        }
      }
      else
      {
        // warnings
        rootNode = xmldoc.SelectSingleNode("//" + CommonMessagingXml.Warnings);

        if (rootNode != null)
        {
          // Any Warnings element, even an empty one, makes the status Warning; a reply that did
          // not fail and has no Warnings element stays OK.
          results.status = CommonServiceStatus.Warning;
          results.allWarningsString = "";
          for (XmlNode xmlNode = rootNode.FirstChild; xmlNode != null; xmlNode = xmlNode.NextSibling)
          {
            CommonServiceMessage msg = new CommonServiceMessage();

            msg.code = xmlNode.Attributes.GetNamedItem(CommonMessagingXml.Code).Value;
            // Warning text comes from the value attribute, whereas error text comes from the
            // message attribute.
            msg.message = xmlNode.Attributes.GetNamedItem(CommonMessagingXml.Value).Value;
            // Level is not part of the documented format; a warning without it keeps an empty level.
            msg.level = xmlNode.Attributes.GetNamedItem(CommonMessagingXml.Level)?.Value ?? "";

            results.warningMessages.Add(msg);

            if (xmlNode != rootNode.FirstChild)
            {
              results.allWarningsString += "\r";
            }
            results.allWarningsString += xmlNode.Attributes.GetNamedItem(CommonMessagingXml.Value).Value;
          }
        }
        else
        {
          results.status = CommonServiceStatus.OK;
        }
      }

      return results.status;
    }

    protected string GetRecapPath(string retxml)
    {
      XmlDocument xmldoc = new XmlDocument();
      xmldoc.XmlResolver = null;
      xmldoc.LoadXml(retxml);

      // Uses the first Recap element anywhere in the reply and returns an empty path when there is
      // none; a Recap without a name attribute throws.
      XmlNode rootNode = xmldoc.SelectSingleNode("//" + CommonMessagingXml.Recap);
      string recapPath = "";

      if (rootNode != null)
      {
        recapPath = rootNode.Attributes.GetNamedItem(CommonMessagingXml.Name).Value;
      }

      return recapPath;
    }  

    private void _Init()
    {
      _info = (Sage.Data.CRE.AccountingConnectionInfo)Sage.Data.CRE.CurrentConnectionInfo.GetAccountingInfo();
      _dataFolder = _info.Database;
    }

    private void _HandleError(System.Data.DataColumnChangeEventArgs e, CommonServiceResults results)
    {
      Exception exception = _BuildErrorException(e, results.allErrorsString);

      _HandleError(exception);
    }

    private void _HandleError(CommonServiceResults results)
    {
      Exception exception = _BuildErrorException(results.allErrorsString);

      _HandleError(exception);
    }

    private void _HandleError(Exception exception)
    {
      this._session.SendValidation(exception);

      // The validation is sent to the session before throwing, so the session sees the error even
      // if the caller catches the exception.
      throw exception;
    }

    private void _HandleWarning(System.Data.DataColumnChangeEventArgs e, CommonServiceResults results)
    {
      Exception errorException = _BuildErrorException(e, results.allErrorsString);
      Exception warningException = _BuildWarningException(e, results.allWarningsString);

      _HandleWarning(errorException, warningException);
    }

    private void _HandleWarning(CommonServiceResults results)
    {
      Exception errorException = _BuildErrorException(results.allErrorsString);
      Exception warningException = _BuildWarningException(results.allWarningsString);

      _HandleWarning(errorException, warningException);
    }

    private void _HandleWarning(Exception errorException, Exception warningException)
    {
      // The warning goes to the session and the method returns without throwing, so the caller's
      // processing continues after a warning.
      string strResult = this._session.SendWarning(warningException);

      Sage.Messaging.MessageResponseCollection mrc = new Sage.Messaging.MessageResponseCollection(strResult);
    }

    private Exception _BuildErrorException(System.Data.DataColumnChangeEventArgs e, string message)
    {
      // Ties the message to e's row and the changed column's name, so e and e.Column must be
      // non-null.
      Exception exception = new Sage.Data.AOF.RowColumnException(e.Row, e.Column.ColumnName, message, System.Data.DataRowAction.Nothing);

      return exception;
    }

    private Exception _BuildWarningException(System.Data.DataColumnChangeEventArgs e, string message)
    {
      // Built the same way as the error form but marked Information.
      Exception exception = new Sage.Data.AOF.RowColumnException(e.Row, e.Column.ColumnName, message, System.Data.DataRowAction.Nothing, Sage.Data.AOF.RowColumnException.MessageType.Information);

      return exception;
    }

    private Exception _BuildErrorException(string message)
    {
      Exception exception = new Exception(message);

      return exception;
    }

    private Exception _BuildWarningException(string message)
    {
      Exception exception = new Exception(message);

      return exception;
    }
  }
}
