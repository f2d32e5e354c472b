using System;
using System.Collections;
using System.IO;
using System.Xml.XPath;
using Path = System.IO.Path;
using System.Xml;
using System.Xml.Serialization;
using Sage.Configuration;
using System.Threading;
using System.Security.Principal;
using System.Security.AccessControl;

namespace Sage.Services
{
	public class ProductManifest : IDisposable
	{
		#region Implementation
		private FileSystemWatcher _watcher;
		private FileSystemEventHandler _changeMethod = null;
		public static bool testing = false;
		private bool _saved;
		private const string FileName = @"ProductManifest.xml";
		internal static string MutexID
		{
			get { return "{97DCB3A2-A325-412e-98B4-2AA87A1672C5}"; }
		}
		
		// Index of the Suite in this Manifest

		private UniqueArrayList _suites = new UniqueArrayList();
		private readonly object manifestLock = new object();

		public ProductManifest()
		{
			Initialize();
		}

		public ProductManifest(bool loadFromDisk)
		{
			Initialize();

			if (! loadFromDisk)
				return;

			ProductManifest p = Load();
			if (p != null)
			{
				// Copies the suites loaded from disk into this instance; the temporary manifest is
				// then disposed because it never owned a watcher.
				Copy(p);

				// Start the FileSystemWatcher to watch for changes to the manifest
				string filename = GetFileName();
				if (_watcher == null)
				{
					_watcher = new FileSystemWatcher(Path.GetDirectoryName(filename), Path.GetFileName(filename));
					MonitorFile();
				}
				
				p.Dispose();
			}
		}

        /// <summary>
        /// Constructor that gets product manifest from passed in string.
        /// </summary>
        /// <param name="data">string containing manifest data</param>
		public ProductManifest(string data)
		{
			Initialize();

			bool createdNew;
			// allow all access (wanted to display/view via Notepad stand alone)

			MutexSecurity security = new MutexSecurity();
			// Everyone gets Modify and Synchronize so a process running under another account can
			// still open and wait on the same named mutex.
			security.AddAccessRule(new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.Modify | MutexRights.Synchronize, AccessControlType.Allow));
			// The mutex is named with MutexID, so every process touching the manifest file queues
			// on the same lock. If the name already existed, the initial ownership request is not
			// granted and WaitOne must be called to take the lock.
			Mutex mutex = new Mutex(true, MutexID, out createdNew, security);
			if (!createdNew)
				mutex.WaitOne();

			try
			{
                // The buffer starts at twice the string length only as a capacity hint;
                // MemoryStream grows if the UTF-8 encoding needs more.
                MemoryStream stream = new MemoryStream(data.Length * 2);
                using (TextWriter textWriter = new StreamWriter(stream))
                {
                    textWriter.Write(data);
                    textWriter.Flush();
                    // Rewind after flushing so the XML reader starts at the first byte the writer
                    // produced.
                    stream.Seek(0, SeekOrigin.Begin);

                    XmlSerializer serializer = new XmlSerializer(typeof(ProductManifest));

                    XmlTextReader reader = new XmlTextReader(stream);
                    // No resolver means no external DTDs or entities are fetched while parsing the
                    // supplied text.
                    reader.XmlResolver = null;
                    ProductManifest p = (ProductManifest)serializer.Deserialize(reader);
                    this.Copy(p);

                    if (reader != null)
                        reader.Close();
                }
			}
			finally
			{
				mutex.ReleaseMutex();
				mutex.Close();
			}
		}
		#endregion


		// public methods
		#region Public methods

		/// <summary>
		/// List of Suite contained in this Manifest
		/// </summary>
		[XmlArrayItem(Type = typeof (Suite))]
		public ArrayList Suites
		{
			get { return _suites; }
			// The setter copies items into the unique list, so the XmlSerializer fills the keyed
			// collection instead of replacing it.
			set
			{
				_suites.Clear();
				foreach (Object obj in value)
				{
					this._suites.Add(obj);
				}
			}
		}

		public Suite GetSuite(string suitename, string suiteversion)
		{
			lock (manifestLock)
			{
				foreach (Suite suite in _suites)
				{
					if (suite.Name == suitename && suite.Version == suiteversion)
					{
						return suite;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// A suite is returned when any of its products has at least one patch with the given
		/// status; suite patches are not checked.
		/// </summary>
		public ArrayList GetSuites(Patch.PatchStatus status)
		{
			ArrayList suites = new ArrayList();
			lock (manifestLock)
			{
				foreach (Suite suite in _suites)
				{
					if (suite.HasProducts(status))
					{
						suites.Add(suite);
					}
				}
			}
			return suites;
		}

		public string GetData()
		{
			MemoryStream stream = new MemoryStream();
			XmlSerializer serializer = new XmlSerializer(typeof(ProductManifest));
			serializer.Serialize(stream, this);
			stream.Seek(0, SeekOrigin.Begin);
			TextReader tr = new StreamReader(stream);
			string s = tr.ReadToEnd();
			tr.Close();

			return s;
		}

		/// <summary>
		/// File name of the manifest on disk
		/// </summary>
		public static string GetFileName()
		{
			string folder = Sage.Configuration.LibraryManager.SharedConfigLocation;
			Directory.CreateDirectory(folder);
			// The test flag adds a ".test" suffix so test runs read and write a separate file.
			string filename = Path.Combine(folder, FileName) + (testing ? ".test" : "");
			return filename;
		}

        /// <summary>
		/// Save this Manifest to disk
		/// </summary>
		public void Save()
		{
			// Set before writing so the Changed event raised by this write is skipped by the
			// watcher; with no watcher yet, the write raises no event to skip.
			_saved = _watcher != null;

			string filename = GetFileName();

			bool createdNew;

			// allow all access (wanted to display/view via Notepad stand alone)

			MutexSecurity security = new MutexSecurity();
			security.AddAccessRule(new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.Modify | MutexRights.Synchronize, AccessControlType.Allow));
			Mutex mutex = new Mutex(true, MutexID, out createdNew, security);
			if (!createdNew)
				mutex.WaitOne();

			try
			{
				// CreateText truncates the file; the mutex keeps readers from loading it while it
				// is partly written.
				using (TextWriter writer = File.CreateText(filename))
				{
					XmlSerializer serializer = new XmlSerializer(typeof(ProductManifest));
					serializer.Serialize(writer, this);
				}
			}
			finally
			{
				mutex.ReleaseMutex();
				mutex.Close();
			}

			// Start the FileSystemWatcher to watch for changes to the manifest if not
			// already monitoring and file has been saved at least once

			if (File.Exists(filename) && _watcher == null)
			{
				_watcher = new FileSystemWatcher(Path.GetDirectoryName(filename), Path.GetFileName(filename));
				MonitorFile();
			}
		}
		#endregion


		// private methods
		#region Private methods
		private ProductManifest Load()
		{
			string filename = GetFileName();
			ProductManifest p = null;
			if (File.Exists(filename))
			{
				bool createdNew;

				MutexSecurity security = new MutexSecurity();
				security.AddAccessRule(new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.Modify | MutexRights.Synchronize, AccessControlType.Allow));
				Mutex mutex = new Mutex(true, MutexID, out createdNew, security);
				if (!createdNew)
					mutex.WaitOne();

				try
				{
				    XmlTextReader reader = null;
				    // FileShare.ReadWrite allows the file to be opened while another handle, such
				    // as an editor, still has it open.
				    using (TextReader textReader = new StreamReader(new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
				    {
				        XmlSerializer serializer = new XmlSerializer(typeof(ProductManifest));

				        reader = new XmlTextReader(textReader);
				        reader.XmlResolver = null;
				        object deserialized = serializer.Deserialize(reader);
				        if (deserialized != null && deserialized is ProductManifest)
				        {
				            p = (ProductManifest) deserialized;
				        }

				        if (reader != null)
				            reader.Close();
				    }
				}
				finally
				{
					mutex.ReleaseMutex();
					mutex.Close();
				}
			}

			// A missing or unreadable file writes a fresh manifest from this instance's current
			// suites and returns null, so callers must handle null.
			if (p == null)
			{
				// Unable to serialize an object, so create a default and save
				Save();
				p = null;
			}

			return p;
		}

        /// <summary>
        /// Monitor the Manifest file.  Reload Suites, but keep list where the Manifest object was returned.
        /// </summary>
        private void MonitorFile()
		{
			if (_watcher == null)
				return;
			
			// The handler is kept in a field so Dispose can detach the same delegate.
			_changeMethod = (_watcher_Changed);
			_watcher.EnableRaisingEvents = true;
			_watcher.Changed += _changeMethod;
		}

		private void _watcher_Changed(object sender, FileSystemEventArgs e)
		{
			// The wait lets the writing process finish before the file is reopened; Changed often
			// fires several times for one save.
			System.Threading.Thread.Sleep(500);

			// Don't reload if we saved the file
			if (_saved)
			{
				_saved = false;
				return;
			}

			// Only handle the Change event
			if (e.ChangeType == WatcherChangeTypes.Changed)
			{
				// Attempt a load, in the event some applications are really slow, then default this manifest
				ProductManifest p = null;
				try
				{
					p = Load();
				}
				catch (Exception)
				{
					// A partly written file is read again on the Changed event of the rest of the write
				}

				if (p != null)
				{
					Copy(p);

					p.Dispose();
				}
			}
		}

		/// <summary>
		/// Replaces the suite list in place, so callers holding the ArrayList returned by Suites
		/// see the reloaded content.
		/// </summary>
		private void Copy(ProductManifest p)
		{
			lock (manifestLock)
			{
				_suites.Clear();
				foreach (Suite s in p.Suites)
				{
					_suites.Add(s);
				}
			}
		}

		private void Initialize()
		{
			// The unique keys are added only while the list is empty, which keeps Name and Version
			// from being registered twice.
			if (_suites.Count == 0)
			{
				// Suites are identified by the Name and Version pair, matching the lookup in
				// GetSuite.
				_suites.UniqueProperties.Add("Name");
				_suites.UniqueProperties.Add("Version");
			}
		}

		public void Dispose()
		{
			if (_watcher != null)
			{
				_watcher.Changed -= _changeMethod;
				_watcher.Dispose();
			}
		}
		#endregion
	}

	/// <summary>
	/// This is a representation of a Product Suite
	/// </summary>
	public class Suite
	{
		#region Implementation
		private string _name = "";
		private string _version = "";
		private string _description = "";
		private UniqueArrayList _productList = new UniqueArrayList();
		private string _alphaVersion = "";
		
		// List of Suite patches
		private UniqueArrayList _suitePatches = new UniqueArrayList();

		// List of SIM Managed products
		private UniqueArrayList _SIMManagedProducts = new UniqueArrayList();
		#endregion


		#region Public methods

		/// <summary>
		/// Constructor
		/// </summary>
		public Suite()
		{
			// Products are unique by ProductName, suite patches and dependencies by PatchId, SIM
			// managed products by Name.
			_productList.UniqueProperties.Add("ProductName");
			_suitePatches.UniqueProperties.Add("PatchId");
			_SIMManagedProducts.UniqueProperties.Add("Name");
		}

		/// <summary>
		/// Name of the suite
		/// </summary>
		[XmlAttribute]
		public string Name
		{
			get { return this._name; }
			set { this._name = value; }
		}

		
		/// <summary>
		/// Version of the suite
		/// </summary>
		[XmlAttribute]
		public string Version
		{
			get { return this._version; }
			set { this._version = value; }
		}

		
		/// <summary>
		/// Suite description
		/// </summary>
		[XmlAttribute]
		public string Description
		{
			get { return this._description; }
			set { this._description = value; }
		}

		
		/// <summary>
		/// Version used when talking to the update service
		/// </summary>
		[XmlAttribute]
		public string AlphaVersion
		{
			get { return this._alphaVersion; }
			set { this._alphaVersion = value; }
		}

		
		/// <summary>
		/// List of Products in this suite
		/// </summary>
		[XmlArrayItem(Type = typeof (Product))]
		public ArrayList Products
		{
			get { return _productList; }
			set
			{
				_productList.Clear();
				foreach (Object obj in value)
				{
					this._productList.Add(obj);
				}
			}
		}

		
		/// <summary>
		/// List of Suite Patches in this suite
		/// </summary>
		[XmlArrayItem(Type = typeof(Patch))]
		public ArrayList SuitePatches
		{
			get { return _suitePatches; }
			set
			{
				_suitePatches.Clear();
				foreach (Object obj in value)
				{
					_suitePatches.Add(obj);
				}
			}
		}

		
		/// <summary>
		/// List of SIM Managed Products in this suite
		/// </summary>
		[XmlArrayItem(Type = typeof(SIMManagedProduct))]
		public ArrayList SIMManagedProducts
		{
			get { return _SIMManagedProducts; }
			set
			{
				_SIMManagedProducts.Clear();
				foreach (Object obj in value)
				{
					_SIMManagedProducts.Add(obj);
				}
			}
		}

		
		/// <summary>
		/// Returns the Product matching the name
		/// </summary>
		public Product GetProduct(string productname)
		{
			foreach (Product p in this._productList)
			{
				if (p.ProductName == productname)
				{
					return p;
				}
			}

			return null;
		}


		/// <summary>
		/// Determines whether this suite has products
		/// </summary>
		/// <param name="status">Status of the patch</param>
		public bool HasProducts(Patch.PatchStatus status)
		{
			bool has = false;
			foreach (Product p in _productList)
			{
				if (p.HasPatches(status))
				{
					has = true;
					break;
				}
			}

			return has;
		}

		
		/// <summary>
		/// Returns a list of products containing patches with the specified status.
		/// </summary>
		/// <param name="status">Product status used to filter the result. Use <see cref="Patch.PatchStatus"/> </param>
		/// <returns><see cref="System.Collections.ArrayList"/> </returns>
		public ArrayList GetProducts(Patch.PatchStatus status)
		{
			ArrayList list = new ArrayList();
			foreach (Product p in this._productList)
			{
				if (p.HasPatches(status))
				{
					list.Add(p);
				}
			}
			return list;
		}
		
		
		/// <summary>
		/// Returns the Suite Patch matching the patchid
		/// </summary>
		public Patch GetSuitePatch(int patchid)
		{
			foreach (Patch p in _suitePatches)
			{
				if (p.PatchId == patchid)
				{
					return p;
				}
			}

			return null;
		}


		/// <summary>
		/// Determines whether this suite has suite patches
		/// </summary>
		/// <param name="status">Status of the patch</param>
		public bool HasSuitePatches(Patch.PatchStatus status)
		{
			bool has = false;
			foreach (Patch p in _suitePatches)
			{
				if (p.Status == status)
				{
					has = true;
					break;
				}
			}

			return has;
		}

		
		/// <summary>
		/// Returns a list of suite patches with the specified status.
		/// </summary>
		/// <param name="status">Suite status used to filter the result. Use <see cref="Patch.PatchStatus"/> </param>
		/// <returns><see cref="System.Collections.ArrayList"/> </returns>
		public ArrayList GetSuitePatches(Patch.PatchStatus status)
		{
			ArrayList list = new ArrayList();
			foreach (Patch p in _suitePatches)
			{
				if (p.Status == status)
				{
					list.Add(p);
				}
			}
			return list;
		}

		
		/// <summary>
		/// Applies the suite patch matching the patchid to this suite.
		/// </summary>
		public void ApplySuitePatch(int patchid)
		{
			// Only checks that the suite patch exists; unlike Product.ApplyPatch nothing is
			// updated.
			Patch patch = this.GetSuitePatch(patchid);

			if (patch == null)
			{
				throw new ArgumentException(String.Format("Patch {0} not found", patchid), "patchid");
			}
		}
		#endregion
	}

	/// <summary>
	/// This class contains the SIM Managed Product name and version
	/// </summary>
	public class SIMManagedProduct
	{
		#region Implementation
		private string _name = "";
		private string _version = "";
		#endregion


		#region Public methods

		/// <summary>
		/// SIM Managed Product name
		/// </summary>
		[XmlAttribute]
		public string Name
		{
			get { return this._name; }
			set { this._name = value; }
		}

		
		/// <summary>
		/// SIM Managed Product version
		/// </summary>
		[XmlAttribute]
		public string Version
		{
			get { return this._version; }
			set { this._version = value; }
		}
		#endregion
	}

	/// <summary>
	/// This is a representation of a Product
	/// </summary>
	public class Product
	{
		#region Implementation
		private string _productName = "";
		private string _productDescription = "";
		private string _version = "";
		private string _currentVersion = "";
		private bool _activeProduct = true;
		private UniqueArrayList _patches = new UniqueArrayList();
		#endregion


		#region Public methods

		/// <summary>
		/// Constructor
		/// </summary>
		public Product()
		{
			_patches.UniqueProperties.Add("PatchId");
		}

		
		/// <summary>
		/// Name of the product
		/// </summary>
		[XmlAttribute]
		public string ProductName
		{
			get { return this._productName; }
			set { this._productName = value; }
		}

		
		/// <summary>
		/// Description of the product
		/// </summary>
		[XmlAttribute]
		public string ProductDescription
		{
			get { return this._productDescription; }
			set { this._productDescription = value; }
		}


		/// <summary>
		/// Current Version used when updating product
		/// </summary>
		[XmlAttribute]
		public string CurrentVersion
		{
			get { return this._currentVersion; }
			set { this._currentVersion = value; }
		}

		/// <summary>
		/// Version of the product
		/// </summary>
		[XmlAttribute]
		public string Version
		{
			get { return this._version; }
			set { this._version = value; }
		}


		/// <summary>
		/// List of Patches
		/// </summary>
		[XmlArrayItem(Type = typeof (Sage.Services.Patch))]
		public ArrayList Patches
		{
			get { return _patches; }
			set
			{
				_patches.Clear();
				foreach (Object obj in value)
				{
					_patches.Add(obj);
				}
			}
		}

		/// <summary>
		/// Indicates where the product is active
		/// </summary>
		[XmlAttribute]
		public bool Active
		{
			get { return _activeProduct; }
			set { _activeProduct = value; }
		}

		/// <summary>
		/// Returns the Patch matching the patchid
		/// </summary>
		public Patch GetPatch(int patchid)
		{
			foreach (Patch p in _patches)
			{
				if (p.PatchId == patchid)
				{
					return p;
				}
			}

			return null;
		}


		/// <summary>
		/// Determines whether this product has patches
		/// </summary>
		/// <param name="status">Status of the patch</param>
		public bool HasPatches(Patch.PatchStatus status)
		{
			bool has = false;
			foreach (Patch p in _patches)
			{
				if (p.Status == status)
				{
					has = true;
					break;
				}
			}

			return has;
		}

		
		/// <summary>
		/// Returns a list of patches with the specified status.
		/// </summary>
		/// <param name="status">Patch status used to filter the result. Use <see cref="Patch.PatchStatus"/> </param>
		/// <returns><see cref="System.Collections.ArrayList"/> </returns>
		public ArrayList GetPatches(Patch.PatchStatus status)
		{
			ArrayList list = new ArrayList();
			foreach (Patch p in _patches)
			{
				if (p.Status == status)
				{
					list.Add(p);
				}
			}
			return list;
		}

		
		/// <summary>
		/// Applies the patch matching the patchid to this product.
		/// </summary>
		public void ApplyPatch(int patchid)
		{
			Patch patch = this.GetPatch(patchid);

			if (patch == null)
			{
				throw new ArgumentException(String.Format("Patch {0} not found", patchid), "patchid");
			}
			
			// Applying a patch records its version as the product's current version; the patch
			// status is left unchanged.
			this.CurrentVersion = patch.PatchVersion;
		}
		#endregion
	}

	/// <summary>
	/// A Patch is a representation of a fix that can be applied to a product.
	/// </summary>
	public class Patch
	{
		#region Implementation
		private int _patchId;
		private PatchStatus _patchStatus;
		private string _patchName = "";
		private string _patchDescription = "";
		private string _patchVersion = "";
		private string _patchLocalLocation = "";
		private string _patchRemoteLocation = "";
		private UniqueArrayList _dependencies = new UniqueArrayList();
		#endregion


		#region Public methods

		/// <summary>
		/// Constructor
		/// </summary>
		public Patch()
		{
			_dependencies.UniqueProperties.Add("PatchId");
		}

		
		/// <summary>
		/// Unique Id of the patch
		/// </summary>
		[XmlAttribute]
		public int PatchId
		{
			get { return this._patchId; }
			set { this._patchId = value; }
		}

		/// <summary>
		/// Name of the patch
		/// </summary>
		[XmlAttribute]
		public string PatchName
		{
			get { return this._patchName; }
			set { this._patchName = value; }
		}

		/// <summary>
		/// Location of the patch on the local disk
		/// </summary>
		[XmlAttribute]
		public string PatchLocalLocation
		{
			get { return this._patchLocalLocation; }
			set { this._patchLocalLocation = value; }
		}

		/// <summary>
		/// Location of the patch on remote site/share
		/// </summary>
		[XmlAttribute]
		public string PatchRemoteLocation
		{
			get { return this._patchRemoteLocation; }
			set { this._patchRemoteLocation = value; }
		}

		/// <summary>
		/// Patch Description
		/// </summary>
		[XmlAttribute]
		public string PatchDescription
		{
			get { return this._patchDescription; }
			set { this._patchDescription = value; }
		}

		/// <summary>
		/// Status of the patch
		/// </summary>
		[XmlAttribute]
		public PatchStatus Status
		{
			get { return this._patchStatus; }
			set { this._patchStatus = value; }
		}


		/// <summary>
		/// Version of the patch
		/// </summary>
		[XmlAttribute]
		public string PatchVersion
		{
			get { return this._patchVersion; }
			set { this._patchVersion = value; }
		}


		/// <summary>
		/// Other Patches that this patch depends on
		/// </summary>
		[XmlArrayItem(typeof (Dependency))]
		public ArrayList Dependencies
		{
			get { return this._dependencies; }
			set
			{
				_dependencies.Clear();
				foreach (Object obj in value)
				{
					_dependencies.Add(obj);
				}
			}
		}

		/// <summary>
		/// Different states a product patch can be in.
		/// </summary>
		public enum PatchStatus
		{
			/// <summary>Patch is available to download/install</summary>
			AVAILABLE,
			/// <summary>Patch is in the process of being downloaded</summary>
			DOWNLOADING,
			/// <summary>Patch has been downloaded, but not installed</summary>
			DOWNLOADED,
			/// <summary>Patch has been installed</summary>
			INSTALLED
		}

		#endregion
	}

	/// <summary>
	/// Dependencies are a list of patchIds.  
	/// These patches must be installed before the parent patch listed in the dependencies.
	/// </summary>
	public class Dependency
	{
		private int _patchId;

		/// <summary>
		/// The patchid to be used as the dependency
		/// </summary>
		[XmlAttribute]
		public int PatchId
		{
			get { return _patchId; }
			set { this._patchId = value; }
		}
	}

    /// <summary>
    /// COM enabled class that allow (@Entry) to access a manifest XML file in Python scripts.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("6B503FF1-67B0-4f28-A695-BCD03BF31E98")]
    public class COMEnabledProductManifest : ICOMEnabledProductManifest
    {
        /// <summary>
        /// Returns a version string based on the product name, suite name, and suite version
        /// supplied in the function parameters.
        /// </summary>
        public string GetProductVersion(string suitename, string suiteversion, string productname)
        {
            // Any exception from reading or querying the file returns an empty string to the
            // script rather than a COM error.
            string version = "";
            try
            {
                ProductManifestLite manifest = new ProductManifestLite();
                version = manifest.GetProductVersion(suitename, suiteversion, productname);
            }
            catch (Exception)
            {
                version = "";
            }

            return version;
        }

        /// <summary>
        /// Gets the current version of a product based on suite name, suite version and product name
        /// </summary>
        public string GetProductCurrentVersion(string suitename, string suiteversion, string productname)
        {
            string currentVersion = "";
            try
            {
                ProductManifestLite manifest = new ProductManifestLite();
                currentVersion = manifest.GetProductCurrentVersion(suitename, suiteversion, productname);
            }
            catch (Exception)
            {
                currentVersion = "";
            }

            return currentVersion;
        }

        /// <summary>
        /// Searches the product manifest for the specified product with the given suite name, suite
        /// version, and product name
        /// </summary>
        /// <returns>Boolean signifying whether the product was found in the manifest XML file.</returns>
        public bool HasProduct(string suitename, string suiteversion, string productname)
        {
            // Errors are swallowed, so a missing file reads as "product not found".
            bool hasProduct = false;
            try
            {
                ProductManifestLite manifest = new ProductManifestLite();
                hasProduct = manifest.HasProduct(suitename, suiteversion, productname);
            }
            catch
            {
            }

            return hasProduct;
        }

        /// <summary>
        /// Compares two version strings.
        /// </summary>
        /// <returns>Returns -1 if version1 &lt; version2; 0 if version1 = version2; 1 if version1 &gt; version2.</returns>
        public int CompareSIMVersions(string version1, string version2)
        {
            int comparisonResult = 0;
            try
            {
                  ProductManifestLite manifest = new ProductManifestLite();
                  comparisonResult = manifest.CompareSIMVersions(version1, version2);
            }
            catch
            {
            }

            return comparisonResult;
        }
    }

    /// <summary>
    /// Simple manifest class that allows direct maniplulation of the product manifest for the sake of ease of use.
    /// </summary>
    public class ProductManifestLite
    {
        /// <summary>
        /// Creates an xml navigator for the product manifest xml
        /// </summary>
        private XPathNavigator GetXmlNavigator()
        {
	        // make sure file is not locked by other processes.
            string strFile = ProductManifest.GetFileName();
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;

	        bool createdNew;
	        // Same named mutex as ProductManifest, so a read never sees a half-written file from
	        // Save. Here the default security is used.
	        Mutex mutex = new Mutex(true, ProductManifest.MutexID, out createdNew);
	        if (!createdNew)
		        mutex.WaitOne();
	        try
            {
                // File.OpenText throws if the manifest file does not exist; the COM wrappers turn
                // that into an empty or default result.
                using (TextReader textReader = File.OpenText(strFile))
                {
                    document.Load(textReader);
                }
	        }
	        finally
	        {
		        mutex.ReleaseMutex();
		        mutex.Close();
	        }

            return document.CreateNavigator();
        }

        /// <summary>
        /// Builds an XPath string literal that holds the given value unchanged.
        /// </summary>
        private static string ToXPathLiteral(string value)
        {
            if (value == null)
                return "''";
            // XPath 1.0 literals have no escape sequence, so the quote character must be one the
            // value does not contain.
            if (value.IndexOf('\'') < 0)
                return "'" + value + "'";
            if (value.IndexOf('"') < 0)
                return "\"" + value + "\"";
            // A value holding both quote kinds is split at each single quote and rebuilt with
            // concat, e.g. a'b"c becomes concat('a', "'", 'b"c').
            return "concat('" + value.Replace("'", "', \"'\", '") + "')";
        }

        /// <summary>
        /// Returns a version string based on the product name, suite name, and suite version
        /// supplied in the function parameters.
        /// </summary>
        public string GetProductVersion(string suitename, string suiteversion, string productname)
        {
            string version = string.Empty;

            // Names starting with the prefix are routed to the SIM managed lookup, which strips
            // the prefix.
            if (productname.StartsWith(SIM_MANAGED_PRODUCTS_PREFIX, StringComparison.Ordinal))
            {
                version = GetSIMManagedProductVersion(suitename, suiteversion, productname);
            }
            else
            {
                string productQuery = string.Format("/ProductManifest/Suites/Suite[@Name={0} and @Version={1}]/Products/Product[@ProductName={2}]/@Version", ToXPathLiteral(suitename), ToXPathLiteral(suiteversion), ToXPathLiteral(productname));

                XPathNavigator navigator = GetXmlNavigator();
                XPathNodeIterator iterator = navigator.Select(productQuery);
                // Only the first matching node is used; a missing suite, product or attribute
                // leaves the empty default.
                if (iterator.MoveNext())
                {
                    version = iterator.Current.Value;
                }
            }

            return version;
        }

        /// <summary>
        /// Gets the current version of a product based on suite name, suite version and product name
        /// </summary>
        public string GetProductCurrentVersion(string suitename, string suiteversion, string productname)
        {
            string currentVersion = "";

            string productQuery = string.Format("/ProductManifest/Suites/Suite[@Name={0} and @Version={1}]/Products/Product[@ProductName={2}]/@CurrentVersion", ToXPathLiteral(suitename), ToXPathLiteral(suiteversion), ToXPathLiteral(productname));

            XPathNavigator navigator = GetXmlNavigator();
            XPathNodeIterator iterator = navigator.Select(productQuery);
            if (iterator.MoveNext())
            {
                currentVersion = iterator.Current.Value;
            }

            return currentVersion;
        }

        /// <summary>
        /// Searches the product manifest for the specified product with the given suite name, suite
        /// version, and product name
        /// </summary>
        /// <returns>Boolean signifying whether the product was found in the manifest XML file.</returns>
        public bool HasProduct(string suitename, string suiteversion, string productname)
        {
            bool hasProduct = false;

            string productQuery = string.Format("/ProductManifest/Suites/Suite[@Name={0} and @Version={1}]/Products/Product[@ProductName={2}]", ToXPathLiteral(suitename), ToXPathLiteral(suiteversion), ToXPathLiteral(productname));

            XPathNavigator navigator = this.GetXmlNavigator();
            XPathNodeIterator iterator = navigator.Select(productQuery);
            if (iterator.MoveNext())
            {
                hasProduct = true;
            }

            return hasProduct;
        }

        /// <summary>
        /// Gets the suite description based on the suite name, and suite version specified
        /// </summary>
        public string GetSuiteDescription(string suitename, string suiteversion)
        {
            string returnVal = string.Empty;

            string productQuery = string.Format("/ProductManifest/Suites/Suite[@Name={0} and @Version={1}]/@Description", ToXPathLiteral(suitename), ToXPathLiteral(suiteversion));

            XPathNavigator navigator = this.GetXmlNavigator();
            XPathNodeIterator iterator = navigator.Select(productQuery);
            if (iterator.MoveNext())
            {
                returnVal = iterator.Current.Value;
            }

            return returnVal;
        }

        /// <summary>
        /// Gets the alpha version for a given suite name and suite version.
        /// </summary>
        public string GetSuiteAlphaVersion(string suitename, string suiteversion)
        {
            string returnVal = string.Empty;

            string productQuery = string.Format("/ProductManifest/Suites/Suite[@Name={0} and @Version={1}]/@AlphaVersion", ToXPathLiteral(suitename), ToXPathLiteral(suiteversion));

            XPathNavigator navigator = this.GetXmlNavigator();
            XPathNodeIterator iterator = navigator.Select(productQuery);
            if (iterator.MoveNext())
            {
                returnVal = iterator.Current.Value;
            }

            return returnVal;
        }

        public const string SIM_MANAGED_PRODUCTS_PREFIX = "SIMManagedProducts.";

        /// <summary>
        /// Gets the version of the specified SIMManagedProduct based on a given suite name, and suite version
        /// </summary>
        /// <param name="suitename">Suite name</param>
        /// <param name="suiteversion">Suite version</param>
        /// <param name="SIMManagedProductName">SIM Managed product name</param>
        public string GetSIMManagedProductVersion(string suitename, string suiteversion, string SIMManagedProductName)
        {
            string returnVal = string.Empty;
            string SIMManagedProductNameVar = string.Empty;

            if (SIMManagedProductName.StartsWith(SIM_MANAGED_PRODUCTS_PREFIX, StringComparison.Ordinal))
            {
                //Remove the SIM Managed Prefix string "SIMManagedProducts." from the product name to get
                //the actual product name
                SIMManagedProductNameVar = SIMManagedProductName.Remove(0, SIM_MANAGED_PRODUCTS_PREFIX.Length);


                string productQuery = string.Format("/ProductManifest/Suites/Suite[@Name={0} and @Version={1}]/SIMManagedProducts/SIMManagedProduct[@Name={2}]/@Version", ToXPathLiteral(suitename), ToXPathLiteral(suiteversion), ToXPathLiteral(SIMManagedProductNameVar));

                XPathNavigator navigator = this.GetXmlNavigator();
                XPathNodeIterator iterator = navigator.Select(productQuery);
                if (iterator.MoveNext())
                {
                    returnVal = iterator.Current.Value;
                }
            }

            return returnVal;
        }

        /// <summary>
	    /// Compares two version strings.
	    /// </summary>
	    /// <returns>Returns -1 if version1 &lt; version2; 0 if version1 = version2; 1 if version1 &gt; version 2.</returns>
	    public int CompareSIMVersions(string version1, string version2)
	    {
	        int result = 0;

	        // Parameterless SIMVersion values stand in for any version string that fails to parse,
	        // so empty or null inputs compare as the lowest version.
	        SIMVersion simVersion1 = new SIMVersion();
	        SIMVersion simVersion2 = new SIMVersion();

            // check for empty/null versions - these are lower than any valid version
            try
            {
                simVersion1 = new SIMVersion(version1);
            }
            catch (Exception)
            { }

            try
            {
                simVersion2 = new SIMVersion(version2);
            }
            catch (Exception)
            { 
            }            

	        // CompareTo decides the sign; the COM wrapper returns 0 if this call throws.
	        result = simVersion1.CompareTo(simVersion2);

	        return result;
	    }
    }
}
