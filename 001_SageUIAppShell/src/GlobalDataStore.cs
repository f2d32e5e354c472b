using System.Collections;

namespace Sage.UI.AppShell
{
    /// <summary>
    /// Data that the parts hosted in a shell share by key, such as the shell's ID + "UserID".
    /// </summary>
    public interface IGlobalDataStore
    {
        bool Contains(string key);

        /// <summary>
        /// Null for a key that holds nothing.
        /// </summary>
        object GetData(string key);
    }

    internal class GlobalDataStore : IGlobalDataStore
    {
        private readonly Hashtable _data = new Hashtable();

        public bool Contains(string key)
        {
            return _data.ContainsKey(key);
        }

        public object GetData(string key)
        {
            return _data[key];
        }
    }
}
