using System;
using System.Xml;

namespace Sage.Xml
{
    /// <summary>
    /// Attribute reads of the program's configuration XML.
    /// </summary>
    public static class XmlHelper
    {
        public static bool AttributeExists(XmlNode node, string attributeName)
        {
            return node != null && node.Attributes != null && node.Attributes[attributeName] != null;
        }

        /// <summary>
        /// Throws when the node lacks the attribute; an empty value is returned as it is.
        /// </summary>
        public static string GetRequiredAttribute(XmlNode node, string attributeName)
        {
            if (!AttributeExists(node, attributeName))
            {
                string message = String.Format("The required attribute {0} is missing from the {1} node.", attributeName, node == null ? "(null)" : node.Name);
                Sage.Diagnostics.EventLogger.WriteMessage("XmlHelper", message, Sage.Diagnostics.MessageType.Error);
                throw new XmlException(message);
            }
            return node.Attributes[attributeName].Value;
        }
    }
}
