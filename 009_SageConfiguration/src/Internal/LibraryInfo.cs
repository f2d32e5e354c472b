/*
 * Reads one library manifest XML file when constructed and checks it. The first component library
 * element must carry a set id, a name and a version. From these the code builds the library's
 * install directory under the shared libraries location, and that directory must exist. It then
 * builds a case-insensitive map from version-independent to version-specific COM ProgIDs. Bad XML,
 * a missing attribute or directory, or a duplicate ProgID aborts construction with an exception,
 * so a constructed instance has its set id, name, version and location filled.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.XPath;

namespace Sage.Configuration.Internal
{
    internal class LibraryInfo : ILibraryInfo
	{
		#region Fields (6)

		/// <summary>
		/// Keys compare case-insensitively, so "App.Doc" and "APP.DOC" count as duplicates in
		/// LoadComProgIdMap.
		/// </summary>
		private readonly SortedList<string, string> _comProgIdMap = new SortedList<string, string>(StringComparer.InvariantCultureIgnoreCase);
		private readonly string _libraryManifestFile;
		private string _librarySetId;
		private string _location;

		private string _name;
		private Version _version;

		#endregion Fields

        #region Constructors (1)

        public LibraryInfo(string libraryManifestFile)
		{
			Debug.Assert(!string.IsNullOrEmpty(libraryManifestFile));
			Debug.Assert(File.Exists(libraryManifestFile));

			_libraryManifestFile = libraryManifestFile;

			// Loading is eager, and any exception from parsing or validation propagates out of the
			// constructor.
			LoadFromManifest();
		}

        #endregion Constructors

        #region Properties (7)

        /// <summary>
        /// Returns the field itself, so changes made by callers change this instance's map.
        /// </summary>
        public SortedList<string, string> ComProgIdMap
		{
			get { return _comProgIdMap; }
		}

		public string FullName
		{
			// Built on each call from the set id and name, using the invariant culture.
			get { return string.Format(CultureInfo.InvariantCulture, Constants.FullNameFormat, _librarySetId, _name); }
		}

		public string LibraryManifestFile
		{
			get { return _libraryManifestFile; }
		}

		public string LibrarySetId
		{
			get { return _librarySetId; }
		}

		public string Location
		{
			get { return _location; }
		}

		public string Name
		{
			get { return _name; }
		}

		public Version Version
		{
			get { return _version; }
		}

		#endregion Properties

		#region Methods (3)

		// Private Methods (3) 

		private void LoadComProgIdMap(XPathNavigator manifestNavigator)
		{
			Debug.Assert(manifestNavigator != null);

			XPathNodeIterator progIdIterator = manifestNavigator.Select(Constants.LibraryProgIdsExpression);

			while (progIdIterator.MoveNext())
			{
				// GetAttribute returns an empty string for a missing attribute, which is why the
				// checks below use IsNullOrEmpty.
				string versionIndependentProgId = progIdIterator.Current.GetAttribute(Constants.VersionIndependentProgIdAttribute, string.Empty);
				string versionSpecificProgId = progIdIterator.Current.GetAttribute(Constants.VersionSpecificProgIdAttribute, string.Empty);

				if (string.IsNullOrEmpty(versionIndependentProgId))
				{
					string message = string.Format(CultureInfo.CurrentUICulture, Strings.MissingOrEmptyVersionIndependentProgIdFormat, _libraryManifestFile);
					throw new LibraryManifestSchemaException(_libraryManifestFile, message);
				}
				else
				{
					if (string.IsNullOrEmpty(versionSpecificProgId))
					{
						string message = string.Format(CultureInfo.CurrentUICulture, Strings.MissingOrEmptyVersionSpecificProgIdFormat, _libraryManifestFile);
						throw new LibraryManifestSchemaException(_libraryManifestFile, message);
					}

					// Checked before Add so that a duplicate raises DuplicateProgIdException
					// instead of the ArgumentException that SortedList.Add would throw.
					if (_comProgIdMap.ContainsKey(versionIndependentProgId))
					{
						string message = string.Format(CultureInfo.CurrentUICulture, Strings.DuplicateProgIdErrorFormat, versionIndependentProgId, LibraryManifestFile);
						throw new DuplicateProgIdException(versionIndependentProgId, LibraryManifestFile, message);
					}

					_comProgIdMap.Add(versionIndependentProgId, versionSpecificProgId);
				}
			}
		}
		private void LoadFromManifest()
		{
			XPathNavigator manifestNavigator = null;

			try
			{
				// Only XML parse errors are wrapped; file access errors propagate unchanged.
				manifestNavigator = new XPathDocument(_libraryManifestFile).CreateNavigator();
			}
			catch (XmlException ex)
			{
				throw new LibraryManifestSchemaException(_libraryManifestFile, Strings.ErrorInLibrayManifestSchema, ex);
			}

			// Only the first matching element is read; any later matches are ignored.
			XPathNodeIterator manifestIterator = manifestNavigator.Select(Constants.ComponentLibraryExpression);

			// A manifest with no library element has no library set id either.
			if (manifestIterator.MoveNext())
			{
				_librarySetId = manifestIterator.Current.GetAttribute(Constants.LibrarySetAttribute, string.Empty);

				if (string.IsNullOrEmpty(_librarySetId))
				{
					string message = string.Format(CultureInfo.CurrentUICulture, Strings.MissingOrEmptyLibrarySetIdFormat, _libraryManifestFile);
					throw new LibraryManifestSchemaException(_libraryManifestFile, message);
				}

				_name = manifestIterator.Current.GetAttribute(Constants.LibraryNameAttribute, string.Empty);

				if (string.IsNullOrEmpty(_name))
				{
					string message = string.Format(CultureInfo.CurrentUICulture, Strings.MissingOrEmptyLibraryNameFormat, _libraryManifestFile);
					throw new LibraryManifestSchemaException(_libraryManifestFile, message);
				}

				string versionString = manifestIterator.Current.GetAttribute(Constants.VersionAttribute, string.Empty);

				if (string.IsNullOrEmpty(versionString))
				{
					string message = string.Format(CultureInfo.CurrentUICulture, Strings.MissingOrEmptyLibraryVersionFormat, _libraryManifestFile);
					throw new LibraryManifestSchemaException(_libraryManifestFile, message);
				}
				
				// The Version constructor throws for strings such as "1" or "1.x", and that
				// exception is not wrapped.
				_version = new Version(versionString);
				// Must run after the set id, name and version are assigned, because the path is
				// built from them.
				SetLocation();

				LoadComProgIdMap(manifestNavigator);
			}
			else
			{
				// A manifest with no library element is reported with the same missing-set-id
				// message as an empty set id attribute.
				string message = string.Format(CultureInfo.CurrentUICulture, Strings.MissingOrEmptyLibrarySetIdFormat, _libraryManifestFile);
				throw new LibraryManifestSchemaException(_libraryManifestFile, message);
			}
		}
		private void SetLocation()
		{
			// For example, set "Core", name "Util" and version "2.1" give
			// SharedLibrariesLocation\Core\Util\2.1; Version.ToString keeps only the parts that
			// were given, so the directory name must match the manifest text exactly.
			_location = Path.Combine(LibraryManager.SharedLibrariesLocation, Path.Combine(_librarySetId, Path.Combine(_name, _version.ToString())));

			if (!Directory.Exists(_location))
			{
				string message = string.Format(CultureInfo.CurrentUICulture, Strings.SharedLibraryNotFoundFormat, _name, _version.ToString(), _location);
				// Reported as a dependency failure carrying FullName and the expected path, not as
				// a schema error.
				throw new LibraryDependancyException(FullName, _location, message);
			}
		}

		#endregion Methods 
	}
}
