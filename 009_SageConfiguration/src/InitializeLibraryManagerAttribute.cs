using System;
using System.Collections.Specialized;
using System.Diagnostics;
using Sage.Configuration.Internal;

namespace Sage.Configuration
{
    /// <summary>
    /// Identifies a class as a participant for Library management
    /// the identified class will be loaded during the default application initialization process.
    /// </summary>
    /// <remarks>
    /// Apply this attribute to a class that will be instantiated as part of the .Net
    /// library exclusion resolution process.
    /// </remarks>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface)]
    public sealed class InitializeLibraryManagerAttribute : Attribute
    {
        /// <summary>
        /// Static, so it is shared by every instance in the application domain and grows for the
        /// life of the domain; nothing removes entries.
        /// </summary>
        private static StringCollection _processedAssemblyNames = new StringCollection();
        private Type _type;

        /// <summary>
        /// Initializes a new instance of the <see cref="InitializeLibraryManagerAttribute"/> class
        /// that indicates the type specified by the <paramref name="type"/> parameter
        /// is to be initialized at application startup.
        /// </summary>
        /// <param name="type">
        /// The <see cref="Type"/> to be initialzied at application startup.
        /// </param>
        public InitializeLibraryManagerAttribute(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException(Internal.Constants.TypeParameter, Internal.Strings.InitializeLibraryManagerTypeNullError);
            }

            _type = type;
            Debug.WriteLine(type.Name);
            // Attribute instances can be constructed on different threads, and StringCollection is
            // not synchronized, so the check and the add must happen under one lock.
            lock (_processedAssemblyNames)
            {
                // Keeps one entry per assembly even when several of its types carry this
                // attribute; the comparison is exact and case-sensitive.
                if (!_processedAssemblyNames.Contains(type.Assembly.FullName))
                {
                    _processedAssemblyNames.Add(type.Assembly.FullName);
                }
            }
        }

        /// <summary>
        /// Gets the identified type to be initialized.
        /// </summary>
        public Type Type
        {
            get
            {
                return _type;
            }
        }
    }
}
