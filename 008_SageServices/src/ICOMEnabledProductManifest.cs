using System;
using System.Runtime.InteropServices;

namespace Sage.Services
{
    /// <summary>
    /// Interface all COM Enabled SafeInstallers must implement.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("589EC5D1-1174-4251-8CFF-120F8420D957")]
    public interface ICOMEnabledProductManifest
    {
        ///  <summary>
        /// Returns product version of the given product 
        /// </summary>
        /// <param name="suitename"></param> Product Suite Name
        ///  <param name="suiteversion"></param> Product Suite Version
        ///  <param name="productname"></param> Product Name
        string GetProductVersion( string suitename, string suiteversion, string productname );

        /// <summary>
        /// Find the current Software Update Version of the given product set. 
        /// </summary>
        /// <param name="suitename"></param>
        /// <param name="suiteversion"></param>
        /// <param name="productname"></param>        
        /// <returns>String representing SIMVersion of the given product, current Software Update version.</returns>
        string GetProductCurrentVersion( string suitename, string suiteversion, string productname );

        /// <summary>
        /// Check the products presence in the set. 
        /// </summary>
        /// <param name="suitename"></param>
        /// <param name="suiteversion"></param>
        /// <param name="productname"></param>        
        bool HasProduct( string suitename, string suiteversion, string productname );

        /// <summary>
        /// Its sign convention and the handling of unparsable strings are left to the
        /// implementation.
        /// </summary>
        int CompareSIMVersions( string version1, string version2 );
    }
}
