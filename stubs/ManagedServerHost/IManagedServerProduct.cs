// Stand-in for the plug-in interface of the server-management host program, which loads product
// plug-ins and reads their properties. That host is not part of this repository; this file holds
// only the members that 006 (Sage.SIM.STO.STOAccountingManagedServer) implements.
namespace Sage.Sim.Shared.ManagedServerProducts
{
    public interface IManagedServerProduct
    {
        string ProductId { get; }

        string FriendlyName { get; }

        string SupportedVersion { get; }

        string CustomerId { get; }

        string RegistrationNumber { get; }
    }
}
