/*
 * Builds and reads the XML element that names a message. MessageTypeDescriptor keeps the id, the
 * MustHaveTarget flag and the inner XML in fields and writes them out through Xml.
 * MessageTypeDescriptorReader parses a string and reads the same three values from the element on
 * each access. The Xml setter goes through the reader, so both share its rules: a non-empty
 * MessageId is required and "true" matches in any case.
 */
using System;
using System.Xml;

namespace Sage.Messaging
{
    public interface IMessageTypeDescriptorReader
    {
        string MessageId { get; }
        bool MustHaveTarget { get; }
        string ExtendedXml { get; }
    }

    public interface IMessageTypeDescriptor : IMessageTypeDescriptorReader
    {
        /// <summary>
        /// new hides the read-only ExtendedXml of the base interface, so this interface can add a
        /// setter.
        /// </summary>
        new string ExtendedXml { get; set; }
        string Xml { get; set; }
    }

    /// <summary>
    /// Names a message: &lt;MessageTypeDescriptor MessageId='id' [MustHaveTarget='true']&gt;extended
    /// XML&lt;/MessageTypeDescriptor&gt;.
    /// </summary>
    public class MessageTypeDescriptor : IMessageTypeDescriptor
    {
        public const string ElementName = "MessageTypeDescriptor";
        public const string MessageIdAttribute = "MessageId";
        public const string MustHaveTargetAttribute = "MustHaveTarget";

        private string _messageId;
        private bool _mustHaveTarget;
        /// <summary>
        /// Starts empty, so a new descriptor's Xml is an element with no content.
        /// </summary>
        private string _extendedXml = String.Empty;

        public MessageTypeDescriptor(string messageId)
        {
            Sage.Diagnostics.ArgumentValidator.ValidateNonEmptyString(messageId, "messageId", "MessageTypeDescriptor");
            _messageId = messageId;
        }

        public string MessageId
        {
            get { return _messageId; }
        }

        public bool MustHaveTarget
        {
            get { return _mustHaveTarget; }
            set { _mustHaveTarget = value; }
        }

        /// <summary>
        /// The inner XML of the descriptor element.
        /// </summary>
        public string ExtendedXml
        {
            get { return _extendedXml; }
            set { _extendedXml = value ?? String.Empty; }
        }

        /// <summary>
        /// Setting the XML replaces the id, the target flag and the extended XML.
        /// </summary>
        public string Xml
        {
            get
            {
                XmlDocument document = new XmlDocument();
                // The document only creates the element and never appends it; OuterXml still
                // serializes it. For example, id 'Save' with MustHaveTarget set gives an element
                // with both attributes, and when the flag is false its attribute is left out
                // entirely.
                XmlElement element = document.CreateElement(ElementName);
                element.SetAttribute(MessageIdAttribute, _messageId);
                if (_mustHaveTarget)
                {
                    element.SetAttribute(MustHaveTargetAttribute, "true");
                }
                // Setting InnerXml parses the extended XML, so text that is not well-formed throws
                // here, when Xml is read, rather than when it was stored.
                element.InnerXml = _extendedXml;
                return element.OuterXml;
            }
            set
            {
                // The reader throws before any field is assigned, so a rejected value leaves the
                // descriptor as it was.
                MessageTypeDescriptorReader reader = new MessageTypeDescriptorReader(value);
                _messageId = reader.MessageId;
                _mustHaveTarget = reader.MustHaveTarget;
                _extendedXml = reader.ExtendedXml;
            }
        }
    }

    /// <summary>
    /// Reads a descriptor's XML; the descriptor element may stand anywhere in it.
    /// </summary>
    public class MessageTypeDescriptorReader : IMessageTypeDescriptorReader
    {
        private readonly XmlElement _element;

        public MessageTypeDescriptorReader(string xmlTypeDescriptor)
        {
            Sage.Diagnostics.ArgumentValidator.ValidateNonEmptyString(xmlTypeDescriptor, "xmlTypeDescriptor", "MessageTypeDescriptorReader");
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.LoadXml(xmlTypeDescriptor);
            // The // query returns the first MessageTypeDescriptor in document order at any depth;
            // any later one in the same string is ignored.
            _element = (XmlElement)document.SelectSingleNode("//" + MessageTypeDescriptor.ElementName);
            if (_element == null || _element.GetAttribute(MessageTypeDescriptor.MessageIdAttribute).Length == 0)
            {
                throw new ArgumentException("The XML holds no MessageTypeDescriptor with a MessageId.", "xmlTypeDescriptor");
            }
        }

        public string MessageId
        {
            get { return _element.GetAttribute(MessageTypeDescriptor.MessageIdAttribute); }
        }

        public bool MustHaveTarget
        {
            // Any case of "true" counts. A missing attribute reads as an empty string and so gives
            // false, as do values such as "1" or "yes".
            get { return String.Compare(_element.GetAttribute(MessageTypeDescriptor.MustHaveTargetAttribute), "true", StringComparison.OrdinalIgnoreCase) == 0; }
        }

        public string ExtendedXml
        {
            get { return _element.InnerXml; }
        }
    }
}
