/*
 * Exposes an object's public instance properties by name through reflection. Reads and writes
 * share one lookup, which logs an error and throws ArgumentException when the name is null or
 * matches no public instance property. HasProperty asks the same question but answers false
 * instead of throwing.
 */
using System;
using System.Reflection;
using Sage.Diagnostics;

namespace Sage.UI.AppShell
{
    /// <summary>
    /// Reads and writes the public properties of an object by name, as INamedProperty.
    /// </summary>
    internal class PropertyResolver : INamedProperty
    {
        private readonly object _target;

        public PropertyResolver(object target)
        {
            // A null target is rejected up front, because every member later calls GetType on it.
            ArgumentValidator.ValidateNonNullReference(target, "target", "PropertyResolver");
            _target = target;
        }

        public object GetPropertyValue(string propName)
        {
            return Property(propName).GetValue(_target, null);
        }

        /// <summary>
        /// Throws for a read-only or unknown property.
        /// </summary>
        public void SetPropertyValue(string propName, object val)
        {
            Property(propName).SetValue(_target, val, null);
        }

        public bool HasProperty(string propName)
        {
            // Uses the same lookup as Property, but a null name or an unknown property yields
            // false rather than a logged error and exception.
            return propName != null && _target.GetType().GetProperty(propName, BindingFlags.Public | BindingFlags.Instance) != null;
        }

        private PropertyInfo Property(string propName)
        {
            PropertyInfo property = propName == null ? null : _target.GetType().GetProperty(propName, BindingFlags.Public | BindingFlags.Instance);
            if (property == null)
            {
                // The message names the target's type and the requested property; it goes both to
                // the event log and into the exception.
                string message = String.Format("{0} has no property {1}.", _target.GetType().Name, propName);
                EventLogger.WriteMessage("PropertyResolver", message, MessageType.Error);
                throw new ArgumentException(message, "propName");
            }
            return property;
        }
    }
}
