using System;
using System.Collections;
using System.Xml;
using Sage.Diagnostics;
using Sage.IO;
using Sage.Reflection;

namespace Sage.Activation
{
    /// <summary>
    /// Creates the plug-in components listed in XML contents: each element under a node that
    /// ComponentsExpression selects names an assembly and class for TypeFactory.
    /// </summary>
    public class PluginComponentFactory
    {
        private readonly IContentsReader _reader;
        private readonly bool _skipFailedComponents;
        private readonly ArrayList _pluginCache = new ArrayList();
        private string _componentsExpression = "//Components";

        /// <param name="skipFailedComponents">When true, a component that cannot be created is
        /// logged and left out; when false, Load throws.</param>
        public PluginComponentFactory(IContentsReader reader, bool skipFailedComponents)
        {
            ArgumentValidator.ValidateNonNullReference(reader, "reader", "PluginComponentFactory");
            _reader = reader;
            _skipFailedComponents = skipFailedComponents;
        }

        public string ComponentsExpression
        {
            get { return _componentsExpression; }
            set { _componentsExpression = value; }
        }

        /// <summary>
        /// The created components, in document order.
        /// </summary>
        public IList PluginCache
        {
            get { return _pluginCache; }
        }

        public void Load()
        {
            _pluginCache.Clear();
            foreach (XmlDocument document in _reader.ReadContents())
            {
                foreach (XmlNode components in document.SelectNodes(_componentsExpression))
                {
                    foreach (XmlNode component in components.ChildNodes)
                    {
                        if (component.NodeType != XmlNodeType.Element)
                        {
                            continue;
                        }
                        object instance = TypeFactory.CreateObject(component);
                        if (instance != null)
                        {
                            _pluginCache.Add(instance);
                        }
                        else if (!_skipFailedComponents)
                        {
                            throw new ApplicationException(String.Format("Unable to create the component {0}.", component.OuterXml));
                        }
                    }
                }
            }
        }
    }
}
