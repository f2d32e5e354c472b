using System;
using System.Collections;
using System.Reflection;
using System.Xml.XPath;

namespace Sage.Services
{
    /// <summary>
    /// An ArrayList whose Add rejects an item when every property named in UniqueProperties equals
    /// that property on an existing item.
    /// </summary>
    public class UniqueArrayList : ArrayList
    {
        private ArrayList _uniqueProperties = new ArrayList();

        /// <summary>
        /// Property to get/set the names of the properties that must be unique within the list.
        /// </summary>
        public System.Collections.ArrayList UniqueProperties
        {
            get
            {
                return _uniqueProperties;
            }
            set
            {
                _uniqueProperties = value;
            }
        }

        /// <summary>
        /// Overrides the base Add method to ensure uniqueness.
        /// </summary>
        /// <param name="value">Item being added</param>
        /// <returns>int corresponding to the position where the object was added.</returns>
        public override int Add(object value)
        {
            // Linear scan, so each Add costs O(n) reflection lookups. Only Add checks; Insert,
            // AddRange and the indexer setter do not.
            foreach (object o in this)
            {
                if (Compare(value, o))
                {
                    throw new System.ArgumentException("This object is not unique within this list.");
                }
            }
            return base.Add(value);
        }

        /// <summary>
        /// Compare two objects.
        /// </summary>
        /// <param name="one">first product</param>
        /// <param name="two">second product</param>
        /// <returns>true is equal else false.</returns>
        private bool Compare(object one, object two)
        {
            // With no unique properties configured, no pair matches, so the list takes any item.
            bool allUniquePropertiesMatch = _uniqueProperties.Count > 0;
            foreach (string uniqueProperty in _uniqueProperties)
            {
                // GetProperty returns null for an unknown name, and the GetValue call then throws
                // NullReferenceException. The item's runtime type is used, so both items need the
                // property.
                object a = one.GetType().GetProperty(uniqueProperty).GetValue(one, null);
                object b = two.GetType().GetProperty(uniqueProperty).GetValue(two, null);
                // object.Equals treats two nulls as equal and otherwise uses the value's own
                // Equals override.
                if (!object.Equals(a, b))
                {
                    allUniquePropertiesMatch = false;
                }
            }
            return allUniquePropertiesMatch;
        }

    }
}
