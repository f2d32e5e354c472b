/*
 * Holds an assembly location, the full name of a type in that assembly and a caching flag.
 * AsXmlFragment writes them as one XML element with three attributes, and FromXml reads that
 * element back. The attribute names come from Constants on both sides, so the two methods stay in
 * step.
 */
namespace Sage.Environment.Verification.Internal {
    using System;
    using System.Xml;

    /// <summary>
    /// Program.LoadSystemChecksFromActivationInfo loads AssemblyPathOrFullName as a file when that
    /// path exists, otherwise as an assembly name, and then creates TypeFullName from it.
    /// </summary>
    internal sealed class ActivationInfo {
        private string _assemblyPathOrFullName;
        private string _typeFullName;
        private bool _disableCaching;

        public ActivationInfo() {
        }

        public string AssemblyPathOrFullName {
            get {
                return _assemblyPathOrFullName;
            }

            set {
                _assemblyPathOrFullName = value;
            }
        }

        public string TypeFullName {
            get {
                return _typeFullName;
            }

            set {
                _typeFullName = value;
            }
        }

        public bool DisableCaching {
            get {
                return _disableCaching;
            }

            set {
                _disableCaching = value;
            }
        }

        /// <summary>
        /// Generates the XML fragment as representation of this object.
        /// </summary>
        public void AsXmlFragment(XmlTextWriter writer) {
            // The writer must be at a point where an element may start; WriteValue writes the
            // boolean as XML schema text, true or false, which bool.Parse in FromXml reads back.
            writer.WriteStartElement(Constants.ActivationInfoElementName);
            writer.WriteStartAttribute(Constants.AssemblyPathOrFullNameAttributeName);
            writer.WriteValue(AssemblyPathOrFullName);
            writer.WriteEndAttribute();
            writer.WriteStartAttribute(Constants.TypeFullNameAttributeName);
            writer.WriteValue(TypeFullName);
            writer.WriteEndAttribute();
            writer.WriteStartAttribute(Constants.DisableCachingAttributeName);
            writer.WriteValue(DisableCaching);
            writer.WriteEndAttribute();
            writer.WriteEndElement();
        }

        /// <summary>
        /// Creates an activation info object from its XML representation.
        /// </summary>
        public static ActivationInfo FromXml(XmlNode node) {
            ActivationInfo activationInfo = new ActivationInfo();
            // A missing attribute gives a null entry from the attribute collection, so reading
            // Value throws; no value is defaulted.
            activationInfo.AssemblyPathOrFullName = node.Attributes[Constants.AssemblyPathOrFullNameAttributeName].Value;
            activationInfo.TypeFullName = node.Attributes[Constants.TypeFullNameAttributeName].Value;
            // bool.Parse ignores case, so true and True both load; any other text throws
            // FormatException.
            activationInfo.DisableCaching = bool.Parse(
                node.Attributes[Constants.DisableCachingAttributeName].Value);
            return activationInfo;
        }
    }
}
