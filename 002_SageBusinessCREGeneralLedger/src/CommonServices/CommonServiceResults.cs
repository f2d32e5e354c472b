using System.Collections.ObjectModel;
using Sage.Business.CRE.GeneralLedger.CommonServices;

namespace Sage.Business.CRE.GeneralLedger.CommonServices {
  /// <summary>
  /// CommonServiceResults stores the status of the results of a CommonService call.
  /// It stores the state of the operation (failed, succeeded or warned) and
  /// it stores all errors and warnings generated from the call as
  ///  CommonServicesMessage objects.
  /// </summary>
  public class CommonServiceResults {

    private CommonServiceStatus _status;
    private string _allErrorsString;
    private string _allWarningsString;
    private string _recapPath;
    /// <summary>
    /// Both lists are created eagerly so callers can add to them without checking for null.
    /// </summary>
    private Collection<CommonServiceMessage> _errorMessages =new Collection<CommonServiceMessage>();
    private Collection<CommonServiceMessage> _warningMessages = new Collection<CommonServiceMessage>();


    /// <summary>
    /// Gets or sets the current enumerated status of this instance.
    /// </summary>
    public CommonServiceStatus status {
      get { return this._status; }
      set { this._status = value; }
    }

    /// <summary>
    /// Gets or sets a non persistent string that stores all errors from the response
    /// by concatenating them.  This was added to provide an easier way for the client to
    /// access all errors.
    /// </summary>
    public string allErrorsString {
      // This holds no value until a caller sets it; the lists are not joined automatically.
      get { return _allErrorsString; }
      set { _allErrorsString = value; }
    }

    /// <summary>
    /// Gets or sets a Collection of CommonServiceMessages for all errors.
    /// </summary>
    public Collection<CommonServiceMessage> errorMessages {
      get { return _errorMessages; }
      set { _errorMessages = value; }
    }

    /// <summary>
    /// Gets or sets a non persistent string that stores all warnings from the response
    /// by concatenating them.  This was added to provide an easier way for the client to
    /// access all warnings.
    /// </summary>
    public string allWarningsString {
      get { return _allWarningsString; }
      set { _allWarningsString = value; }
    }

    /// <summary>
    /// Gets or sets a Collection of CommonServiceMessages for all warnings.
    /// </summary>
    public Collection<CommonServiceMessage> warningMessages {
      get { return _warningMessages; }
      set { _warningMessages = value; }
    }

    /// <summary>
    /// Gets or sets the path indicating where to retrieve the recap report.
    /// </summary>
    public string recapPath {
      // This stays null when no recap report is produced.
      get { return _recapPath; }
      set { _recapPath = value; }
    }
  }
}
