/*
 * Exposes the desktop's localizable texts as static properties, each one fetching its value by key
 * from a single shared ResourceManager whenever it is read.
 */
namespace Sage.Applications.Desktop
{
    /// <summary>
    /// The desktop's texts, read from Strings.resx.
    /// </summary>
    internal static class Strings
    {
        /// <summary>
        /// The base name must match the full name of the embedded resource in this assembly; if no
        /// resource set can be found for it, GetString throws MissingManifestResourceException
        /// instead of returning text.
        /// </summary>
        private static readonly global::System.Resources.ResourceManager _resourceManager = new global::System.Resources.ResourceManager("Sage.Applications.Desktop.Strings", typeof(Strings).Assembly);

        /// <summary>
        /// No value is cached, so each read looks the key up again under the current UI culture,
        /// and a culture change takes effect on the next read.
        /// </summary>
        internal static string AllRightsReserved { get { return _resourceManager.GetString("AllRightsReserved"); } }
        internal static string CodeGroupGrantsFullTrust { get { return _resourceManager.GetString("CodeGroupGrantsFullTrust"); } }
        internal static string CommonDesktopVersionFormat { get { return _resourceManager.GetString("CommonDesktopVersionFormat"); } }
        internal static string CopyrightFormat { get { return _resourceManager.GetString("CopyrightFormat"); } }
        internal static string CriticalErrorHasOccuredFormat { get { return _resourceManager.GetString("CriticalErrorHasOccuredFormat"); } }
        internal static string FatalErrorDesktopApplicationExiting { get { return _resourceManager.GetString("FatalErrorDesktopApplicationExiting"); } }
        internal static string InsufficientAccessRights { get { return _resourceManager.GetString("InsufficientAccessRights"); } }
        internal static string InsufficientNETRightsToRunFormat { get { return _resourceManager.GetString("InsufficientNETRightsToRunFormat"); } }
        internal static string MasterQXMCannotBeFound { get { return _resourceManager.GetString("MasterQXMCannotBeFound"); } }
        internal static string MasterQXMMissing { get { return _resourceManager.GetString("MasterQXMMissing"); } }
        internal static string UnhandledDesktopExceptionFormat { get { return _resourceManager.GetString("UnhandledDesktopExceptionFormat"); } }
        /// <summary>
        /// Each key string matches its property's name, and a key absent from the resources makes
        /// its property return null.
        /// </summary>
        internal static string VersionFormat { get { return _resourceManager.GetString("VersionFormat"); } }
    }
}
