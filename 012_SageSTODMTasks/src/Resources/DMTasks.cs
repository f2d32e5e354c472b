/*
 * Exposes the document-management texts as static string properties, each looking up the resource
 * of the same name through one shared ResourceManager. Every read does a fresh lookup, so the text
 * follows the current UI culture at the moment of the read.
 */
namespace Sage.STO.DMTasks.Resources
{
    /// <summary>
    /// The document-management tasks' texts, read from DMTasks.resx.
    /// </summary>
    internal static class DMTasks
    {
        /// <summary>
        /// The base name must match the embedded resource name in this assembly; if it does not,
        /// every lookup throws MissingManifestResourceException.
        /// </summary>
        private static readonly global::System.Resources.ResourceManager _resourceManager = new global::System.Resources.ResourceManager("Sage.STO.DMTasks.Resources.DMTasks", typeof(DMTasks).Assembly);

        /// <summary>
        /// The key passed to GetString must equal the property name exactly; a key missing from the
        /// resources gives null, not an error.
        /// </summary>
        internal static string btnWhatsThis { get { return _resourceManager.GetString("btnWhatsThis"); } }
        internal static string msgAppName { get { return _resourceManager.GetString("msgAppName"); } }
        internal static string msgDM_NeedsUpgrading { get { return _resourceManager.GetString("msgDM_NeedsUpgrading"); } }
        internal static string msgDVImpersonationFailed { get { return _resourceManager.GetString("msgDVImpersonationFailed"); } }
        internal static string msgDvDown { get { return _resourceManager.GetString("msgDvDown"); } }
        internal static string msgEstablishingDataConnections { get { return _resourceManager.GetString("msgEstablishingDataConnections"); } }
        internal static string msgRemotingUp { get { return _resourceManager.GetString("msgRemotingUp"); } }
        internal static string msgRestartIIS { get { return _resourceManager.GetString("msgRestartIIS"); } }
        internal static string msgServiceHostDown { get { return _resourceManager.GetString("msgServiceHostDown"); } }
    }
}
