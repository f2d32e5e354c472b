using System.Runtime.InteropServices;

namespace Sage.Configuration
{
    /// <summary>
    /// The accounting product's folders, as its COM Paths component gives them.
    /// </summary>
    [ComVisible(true)]
    public interface IAccountingPaths
    {
        string GlobalFolder { get; }
    }

    /// <summary>
    /// The COM Paths component ("Sage.STO.Core.Paths"), which belongs to another product; where it
    /// is not registered its activation fails and the callers go without it.
    /// </summary>
    [ComVisible(true)]
    public interface IPaths
    {
        IAccountingPaths AccountingPaths { get; }
        string SharedFolder { get; }
    }
}
