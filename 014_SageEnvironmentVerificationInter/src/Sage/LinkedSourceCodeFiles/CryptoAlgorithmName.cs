using System;
using System.Security.Cryptography;

namespace Sage.LinkedSourceCodeFiles
{
    /// <summary>
    /// Object containing the type names of popular cryptographic algorithms.
    /// </summary>
    internal static class CryptoAlgorithmName
    {
        /// <summary>
        /// Name of no cryptography algorithm.
        /// </summary>
        public static string None { get { return string.Empty; } }

        /// <summary>
        /// Type name of DES cryptography algorithm.
        /// </summary>
        public static string DES { get { return typeof(DES).Name; } }

        /// <summary>
        /// Type name of Rijndael cryptography algorithm.
        /// </summary>
        public static string Rijndael { get { return typeof(Rijndael).Name; } }

        /// <summary>
        /// Type name of TripleDES cryptography algorithm.
        /// </summary>
        public static string TripleDES { get { return typeof(TripleDES).Name; } }

        /// <summary>
        /// Type name of RC2 cryptography algorithm.
        /// </summary>
        public static string RC2 { get { return typeof(RC2).Name; } }
    }
}
