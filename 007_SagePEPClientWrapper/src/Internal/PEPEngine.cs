using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Xml;
using Microsoft.Win32;

namespace Sage.PEP.ClientWrapper.Internal
{
    /// <summary>
    /// The product experience program (PEP) engine. Its settings live as values under
    /// HKLM\<see cref="Strings.TimberlineSubKey"/>: the opt-out and disable flags, the application id,
    /// the installed product versions ("AccountingVersion", "EstimatingVersion"), the versions last
    /// reported ("PEPAccountingVersion", "PEPEstimatingVersion") and the upload address.
    /// </summary>
    internal class PEPEngine
    {
        private const string CustomerOptOutValue = "PEPCustomerOptOut";
        private const string RegistryDisableValue = "PEPRegistryDisable";
        private const string GloballyDisabledValue = "PEPGloballyDisabled";
        private const string StoppedValue = "PEPStopped";
        private const string ApplicationIdValue = "PEPApplicationId";
        private const string UploadAddressValue = "PEPUploadAddress";
        private const string InstalledVersionFormat = "{0}Version";
        private const string ReportedVersionFormat = "PEP{0}Version";
        private const string DataFileName = "PEPData.xml";

        private bool customerOptOut;
        private bool registryDisable;
        private bool globallyDisabled;
        private bool stopped;
        private string applicationId;
        private string uploadAddress;
        private string dataDirectory;
        private string collectedProduct;
        private string collectedVersion;
        private string dataFilePath;

        /// <summary>
        /// Reads the PEP settings. A missing key or value leaves the setting off or empty.
        /// </summary>
        public void GetPEPSettings()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Strings.TimberlineSubKey))
            {
                if (key == null)
                {
                    return;
                }
                customerOptOut = GetFlag(key, CustomerOptOutValue);
                registryDisable = GetFlag(key, RegistryDisableValue);
                globallyDisabled = GetFlag(key, GloballyDisabledValue);
                stopped = GetFlag(key, StoppedValue);
                applicationId = key.GetValue(ApplicationIdValue, "").ToString();
                uploadAddress = key.GetValue(UploadAddressValue, "").ToString();

                dataDirectory = key.GetValue(Strings.LocalAppDataDirectory, "").ToString();
                if (dataDirectory.Length == 0)
                {
                    dataDirectory = key.GetValue(Strings.WorkstationAppDataDirectory, "").ToString();
                }
                if (dataDirectory.Length == 0)
                {
                    dataDirectory = key.GetValue(Strings.AppDataDirectory, "").ToString();
                }
            }
        }

        public bool GetCustomerOptOut()
        {
            return customerOptOut;
        }

        public bool GetPEPRegistryDisable()
        {
            return registryDisable;
        }

        public bool GetPEPGloballyDisabled()
        {
            return globallyDisabled;
        }

        public bool GetPEPStopped()
        {
            return stopped;
        }

        /// <summary>
        /// Writes the customer's choice to opt out of (true) or back into (false) the program.
        /// </summary>
        public void SetCustomerOptOut(bool optOut)
        {
            customerOptOut = optOut;
            SetValue(CustomerOptOutValue, optOut ? 1 : 0);
        }

        /// <summary>
        /// Returns the stored application id, or a new one when none is stored yet.
        /// </summary>
        public string GetApplicationId()
        {
            if (string.IsNullOrEmpty(applicationId))
            {
                return Guid.NewGuid().ToString();
            }
            return applicationId;
        }

        public void SetApplicationId(string id)
        {
            applicationId = id;
            SetValue(ApplicationIdValue, id);
        }

        /// <summary>
        /// True when the installed Accounting version is the one last reported (or none is installed).
        /// </summary>
        public bool CompareSTOVersions()
        {
            return CompareVersions(Strings.AccountingCheck);
        }

        /// <summary>
        /// True when the installed Estimating version is the one last reported (or none is installed).
        /// </summary>
        public bool CompareEstVersions()
        {
            return CompareVersions(Strings.EstimatingCheck);
        }

        /// <summary>
        /// The data collected for the product: its version, the application id and the machine's plain facts.
        /// </summary>
        public XmlDocument GetPEPData(string product)
        {
            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement("PEPData");
            document.AppendChild(root);
            AddData(root, "Product", product);
            AddData(root, "Version", GetInstalledVersion(product));
            AddData(root, "ApplicationId", GetApplicationId());
            AddData(root, "OSVersion", Environment.OSVersion.VersionString);
            AddData(root, "Is64BitOperatingSystem", Environment.Is64BitOperatingSystem.ToString());
            AddData(root, "ProcessorCount", Environment.ProcessorCount.ToString(CultureInfo.InvariantCulture));
            AddData(root, "CLRVersion", Environment.Version.ToString());
            AddData(root, "Culture", CultureInfo.CurrentCulture.Name);
            AddData(root, "CollectedOn", DateTime.UtcNow.ToString("u", CultureInfo.InvariantCulture));
            return document;
        }

        /// <summary>
        /// Writes the product's data into the data file in the application data directory.
        /// </summary>
        public void CollectPEPData(string product)
        {
            collectedProduct = product;
            collectedVersion = GetInstalledVersion(product);
            dataFilePath = Path.Combine(string.IsNullOrEmpty(dataDirectory) ? Path.GetTempPath() : dataDirectory, DataFileName);
            GetPEPData(product).Save(dataFilePath);
        }

        /// <summary>
        /// Sends the data file to the upload address; on success the collected version is recorded as reported.
        /// </summary>
        public void UploadPEPData()
        {
            using (WebClient client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "text/xml";
                client.UploadData(uploadAddress, "POST", File.ReadAllBytes(dataFilePath));
            }
            SetValue(string.Format(ReportedVersionFormat, collectedProduct), collectedVersion);
        }

        private bool CompareVersions(string product)
        {
            string installed = GetInstalledVersion(product);
            string reported = GetValue(string.Format(ReportedVersionFormat, product));
            return installed.Length == 0 || installed == reported;
        }

        private static string GetInstalledVersion(string product)
        {
            return GetValue(string.Format(InstalledVersionFormat, product));
        }

        private static void AddData(XmlElement root, string name, string value)
        {
            XmlElement element = root.OwnerDocument.CreateElement(name);
            if (value.Length > 0)
            {
                element.InnerText = value;
            }
            root.AppendChild(element);
        }

        private static bool GetFlag(RegistryKey key, string name)
        {
            return Convert.ToInt32(key.GetValue(name, 0), CultureInfo.InvariantCulture) != 0;
        }

        private static string GetValue(string name)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Strings.TimberlineSubKey))
            {
                return key == null ? "" : key.GetValue(name, "").ToString();
            }
        }

        private static void SetValue(string name, object value)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Strings.TimberlineSubKey))
            {
                key.SetValue(name, value);
            }
        }
    }
}
