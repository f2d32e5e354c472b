namespace Sage.Business.CRE.GeneralLedger.CommonServices {
  /// <summary>
  /// CommonServiceMessage is the in-memory representation of a
  /// message from the API. It represents a single message with
  /// a code and value that either describes or certain aspect
  /// of the message or the result of the processing of the
  /// message itself.
  ///
  /// To be used as a container for CommonService errors or
  /// warnings only.
  /// </summary>
  public class CommonServiceMessage {

    private string _code = "";
    private string _message = "";
    private string _level = "";

    public string code {
      get { return this._code; }
      set { this._code = value;}
    }

    public string message {
      get { return this._message; }
      set { this._message = value; }
    }
    
    public string level
    {
    	get { return this._level; }
    	set { this._level = value; }
    }
  }
}
