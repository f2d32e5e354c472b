// Stand-in for the COM interop of the transaction service's security server (tsAuthInterfaces):
// the security manager that the host hands to an add-in's ValidateSecurity.
namespace Interop.tsAuthInterfaces
{
    public interface ISecurity
    {
    }

    /// <summary>
    /// The security server's creatable class.
    /// </summary>
    public class SecurityClass : ISecurity
    {
    }
}
