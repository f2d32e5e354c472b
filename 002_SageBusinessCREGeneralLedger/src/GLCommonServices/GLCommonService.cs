/*
 * Binds the common messaging base to the GL routing catalog and GL library license, so GL services
 * need only a parameterless constructor.
 */
namespace Sage.Business.CRE.GeneralLedger.GLCommonServices
{
  /// <summary>Base class for GL Messaging / Services classes.</summary>
  public class GLCommonService : Sage.Business.CRE.GeneralLedger.CommonServices.CommonService
  {
    private const string _GLRoutingCatalog = @"\GL\glMessagingd.xml";
    private const string _glLibraryLicenseName = "GLMessaging";
    private const string _glLibraryLicenseId = "<library-license-id>";

    public GLCommonService() : base(_GLRoutingCatalog, _glLibraryLicenseName, _glLibraryLicenseId)
    {
    }
  }
}
