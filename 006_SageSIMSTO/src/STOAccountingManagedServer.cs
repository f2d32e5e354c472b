/*
 * Reports this accounting product's identity and version to a managed-server framework through the
 * IManagedServerProduct interface. The version comes from a product manifest lookup keyed by suite
 * name, the manifest assembly's major.minor version and a product key. The other identifiers are
 * fixed strings.
 */
namespace Sage.SIM.STO
{
    using System;
    using System.Diagnostics;
    using Sage.Services;
    using Sage.Sim.Shared.ManagedServerProducts;

    public class STOAccountingManagedServer : IManagedServerProduct
    {
        public STOAccountingManagedServer()
        {
        }

        private const string TIMBERLINE_SUBKEY = @"Software\Timberline\General";
        /// <summary>
        /// Appended to "SIMManagedProducts." to build the key passed to the manifest lookup, giving
        /// "SIMManagedProducts.Accounting".
        /// </summary>
        private const string SIM_MANAGEDPRODUCT_NAME = "Accounting";
        private const string PRODUCTMANIFEST_SUITE_NAME = "Timberline Office";

        #region IManagedServerProduct Members

        public string ProductId
        {
            get { return "STOAccounting"; }
        }

        public string FriendlyName
        {
            get { return "Sage Timberline Office Accounting"; }
        }

        public string SupportedVersion
        {
            get
            {
                string productVersion = "";

                // Any exception during the lookup is traced and swallowed, so callers get an empty
                // string instead of an error.
                try
                {
                    ProductManifestLite productManifest = new ProductManifestLite();

                    Version version = productManifest.GetType().Assembly.GetName().Version;
                    string versionString = version.Major.ToString() + "." +  version.Minor.ToString();
                    productVersion = productManifest.GetSIMManagedProductVersion(PRODUCTMANIFEST_SUITE_NAME, versionString, "SIMManagedProducts." + SIM_MANAGEDPRODUCT_NAME);
                }
                catch (Exception ex)
                {
                    string exceptionReport = "There was a problem obtaining Server version from ProductManifest.xml: " + ex.Message;
                    Trace.WriteLine(exceptionReport);
                }

                return productVersion;
            }
        }

        public string CustomerId
        {
            get { return ""; }
        }

        public string RegistrationNumber
        {
            get { return ""; }
        }

        #endregion

    }

}
