using System.Collections;

namespace Sage.AOF
{
    /// <summary>
    /// Named values that a task and its add-ins share for the length of a session. Adding under a
    /// key that is taken replaces its value.
    /// </summary>
    public class WorkingSet
    {
        private readonly Hashtable _values = new Hashtable();

        public void AddValue(string key, object value)
        {
            _values[key] = value;
        }

        /// <summary>
        /// Null when nothing is stored under the key.
        /// </summary>
        public object GetValue(string key)
        {
            return _values[key];
        }
    }
}
