using System;
using System.Reflection;
using System.Text;

namespace Sage.LinkedSourceCodeFiles
{
    /// <summary>
    /// Names of the product's libraries, which ship with the same version and key as this assembly.
    /// </summary>
    internal static class LibraryConstants
    {
        /// <summary>
        /// The display name of the named library, e.g. "Name, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null".
        /// </summary>
        public static string LibraryAssemblyFullName(string assemblyName)
        {
            AssemblyName thisAssemblyName = typeof(LibraryConstants).Assembly.GetName();
            byte[] publicKeyToken = thisAssemblyName.GetPublicKeyToken();
            StringBuilder token = new StringBuilder();
            if (publicKeyToken == null || publicKeyToken.Length == 0)
            {
                token.Append("null");
            }
            else
            {
                foreach (byte b in publicKeyToken)
                {
                    token.Append(b.ToString("x2"));
                }
            }
            return string.Format("{0}, Version={1}, Culture=neutral, PublicKeyToken={2}", assemblyName, thisAssemblyName.Version, token);
        }
    }
}
