namespace Sage.Business.CRE.GeneralLedger.CommonServices
{
  /// <summary>
  /// Status of a CommonService call: the reply succeeded, warned or failed.
  /// </summary>
  public enum CommonServiceStatus
  {
    OK,
    Warning,
    Error
  }
}
