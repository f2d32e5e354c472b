/*
 * Turns a configuration node's Assembly and Class attributes into a new instance. The XmlNode
 * overload checks that both attributes exist and passes their values to the string overload, which
 * loads the assembly, finds the type and calls its parameterless constructor. Missing attributes,
 * and any exception while loading or constructing, are written to the event log and returned as
 * null, so callers must test the result for null.
 */
using System;
using System.Reflection;
using System.Xml;
using Sage.Diagnostics;

namespace Sage.Reflection
{
    /// <summary>
    /// Creates the objects that configuration names by assembly and full class name, as in
    /// &lt;AppDriver Assembly="Sage.X" Class="Sage.X.Driver"/&gt;. Failures are logged and give null.
    /// </summary>
    public static class TypeFactory
    {
        public const string AssemblyAttribute = "Assembly";
        public const string ClassAttribute = "Class";

        public static object CreateObject(XmlNode node)
        {
            ArgumentValidator.ValidateNonNullReference(node, "node", "TypeFactory");
            // Node kinds without attributes, such as text nodes, have a null Attributes collection
            // and take the logged-null path.
            XmlAttribute assembly = node.Attributes == null ? null : node.Attributes[AssemblyAttribute];
            XmlAttribute className = node.Attributes == null ? null : node.Attributes[ClassAttribute];
            if (assembly == null || className == null)
            {
                EventLogger.WriteMessage("TypeFactory", String.Format("The node {0} names no Assembly and Class.", node.OuterXml), MessageType.Error);
                return null;
            }
            return CreateObject(assembly.Value, className.Value);
        }

        public static object CreateObject(string assemblyName, string className)
        {
            try
            {
                Type type = Assembly.Load(assemblyName).GetType(className, true);
                return Activator.CreateInstance(type);
            }
            catch (Exception error)
            {
                // A constructor that throws arrives wrapped in TargetInvocationException, so the
                // inner exception's message is logged in its place.
                Exception cause = error is TargetInvocationException && error.InnerException != null ? error.InnerException : error;
                EventLogger.WriteMessage("TypeFactory", String.Format("Unable to create {0} from {1}: {2}", className, assemblyName, cause.Message), MessageType.Error);
                return null;
            }
        }
    }
}
