using System;
using System.Collections;
using System.IO;
using System.Xml;

namespace Sage.Configuration
{
    /// <summary>
    /// Where a keyed value set is kept. Both scopes live under the shared configuration folder.
    /// </summary>
    public enum DataScope
    {
        AllUsers,
        Computer
    }

    /// <summary>
    /// A tree of keys, each holding named values, as in "\General" holding "LangID".
    /// </summary>
    public interface IKeyedValues
    {
        /// <summary>
        /// The values directly under the key, in file order; none for a missing key.
        /// </summary>
        IKeyValueSet[] GetAllKeyValueSets(string key);
    }

    /// <summary>
    /// One node of a keyed value set: a named value, and the keys below it.
    /// </summary>
    public interface IKeyValueSet : IKeyedValues
    {
        string Name { get; }
        string Value { get; }

        /// <summary>
        /// Null when the key or the value does not exist.
        /// </summary>
        string GetValue(string key, string valueName);
    }

    /// <summary>
    /// Keyed value sets kept as plain XML files: the set "Settings" at location
    /// "Common Desktop\Settings" is the file Common Desktop/Settings/Settings.xml under the shared
    /// configuration folder, holding &lt;Key Name=".."&gt; and &lt;Value Name=".."&gt;text&lt;/Value&gt;
    /// elements.
    /// </summary>
    public static class DataRegistry
    {
        /// <summary>
        /// Reads the set; a missing file gives an empty set.
        /// </summary>
        public static IKeyValueSet OpenKeyedValueSet(DataScope scope, string location, string name)
        {
            return KeyValueSet.Load(FileOf(scope, location, name), name);
        }

        /// <summary>
        /// Reads the set, writing an empty one first when the file is missing.
        /// </summary>
        public static IKeyedValues CreateKeyedValueSet(DataScope scope, string location, string name)
        {
            KeyValueSet set = KeyValueSet.Load(FileOf(scope, location, name), name);
            if (!System.IO.File.Exists(set.File))
            {
                set.Save();
            }
            return set;
        }

        private static string FileOf(DataScope scope, string location, string name)
        {
            return ConfigLocator.Combine(LibraryManager.SharedConfigLocation, location + "\\" + name + ".xml");
        }
    }

    internal class KeyValueSet : IKeyValueSet
    {
        private readonly XmlElement _element;
        private readonly string _file;

        private KeyValueSet(XmlElement element, string file)
        {
            _element = element;
            _file = file;
        }

        public static KeyValueSet Load(string file, string name)
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            if (System.IO.File.Exists(file))
            {
                document.Load(file);
            }
            else
            {
                XmlElement root = document.CreateElement("KeyValueSet");
                root.SetAttribute("Name", name);
                document.AppendChild(root);
            }
            return new KeyValueSet(document.DocumentElement, file);
        }

        public string File
        {
            get { return _file; }
        }

        public string Name
        {
            get { return _element.GetAttribute("Name"); }
        }

        public string Value
        {
            get { return _element.LocalName == "Value" ? _element.InnerText : null; }
        }

        public IKeyValueSet[] GetAllKeyValueSets(string key)
        {
            ArrayList sets = new ArrayList();
            XmlElement keyElement = FindKey(key, false);
            if (keyElement != null)
            {
                foreach (XmlNode child in keyElement.ChildNodes)
                {
                    if (child is XmlElement && child.LocalName == "Value")
                    {
                        sets.Add(new KeyValueSet((XmlElement)child, _file));
                    }
                }
            }
            return (IKeyValueSet[])sets.ToArray(typeof(IKeyValueSet));
        }

        public string GetValue(string key, string valueName)
        {
            XmlElement keyElement = FindKey(key, false);
            XmlElement value = keyElement == null ? null : FindChild(keyElement, "Value", valueName, false);
            return value == null ? null : value.InnerText;
        }

        public void SetValue(string key, string valueName, string value)
        {
            FindChild(FindKey(key, true), "Value", valueName, true).InnerText = value;
        }

        /// <summary>
        /// Returns whether the value existed.
        /// </summary>
        public bool DeleteValue(string key, string valueName)
        {
            XmlElement keyElement = FindKey(key, false);
            XmlElement value = keyElement == null ? null : FindChild(keyElement, "Value", valueName, false);
            if (value != null)
            {
                keyElement.RemoveChild(value);
            }
            return value != null;
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_file));
            _element.OwnerDocument.Save(_file);
        }

        private XmlElement FindKey(string key, bool create)
        {
            XmlElement current = _element;
            foreach (string part in (key ?? String.Empty).Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                current = FindChild(current, "Key", part, create);
                if (current == null)
                {
                    break;
                }
            }
            return current;
        }

        private static XmlElement FindChild(XmlElement parent, string elementName, string name, bool create)
        {
            foreach (XmlNode child in parent.ChildNodes)
            {
                if (child is XmlElement && child.LocalName == elementName && String.Compare(((XmlElement)child).GetAttribute("Name"), name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return (XmlElement)child;
                }
            }
            if (!create)
            {
                return null;
            }
            XmlElement element = parent.OwnerDocument.CreateElement(elementName);
            element.SetAttribute("Name", name);
            parent.AppendChild(element);
            return element;
        }
    }
}
