/*
 * Two serializable detail items that a check attaches to its result; each writes itself as a
 * single XML element through the XmlWriter it is given.
 */
using System;
using System.Xml;

namespace Sage.Environment.Verification.ObjectModel
{
    /// <summary>
    /// A name and its value; renders as &lt;NamedValue Name="..." Value="..."/&gt;.
    /// </summary>
    [Serializable]
    public sealed class NamedValueDetailsItem : IDetailsItem
    {
        public NamedValueDetailsItem(string name, string value)
        {
            _name = name;
            _value = value;
        }

        public void RenderAsXml(XmlWriter writer)
        {
            writer.WriteStartElement("NamedValue");
            writer.WriteAttributeString("Name", _name);
            // A null value becomes an empty attribute rather than being left out.
            writer.WriteAttributeString("Value", _value ?? string.Empty);
            writer.WriteEndElement();
        }

        private readonly string _name;
        private readonly string _value;
    }

    /// <summary>
    /// A line of text; renders as &lt;Text&gt;...&lt;/Text&gt;.
    /// </summary>
    [Serializable]
    public sealed class TextDetailsItem : IDetailsItem
    {
        public TextDetailsItem(string text)
        {
            _text = text;
        }

        public void RenderAsXml(XmlWriter writer)
        {
            // A null text is written as an empty Text element.
            writer.WriteElementString("Text", _text ?? string.Empty);
        }

        private readonly string _text;
    }
}
