using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Sage.LinkedSourceCodeFiles
{
    /// <summary>
    /// The symmetric algorithms of the framework that Cryptography can use.
    /// </summary>
    internal enum CryptoAlgorithm
    {
        None,
        DES,
        Rijndael,
        TripleDES,
        RC2
    }

    internal static class CryptoConstants
    {
        /// <summary>
        /// Initialization vector for the 64-bit block algorithms (DES, TripleDES, RC2).
        /// </summary>
        public static readonly byte[] IV = new byte[] { 0x53, 0x53, 0x56, 0x2D, 0x49, 0x56, 0x30, 0x31 };
    }

    /// <summary>
    /// Encrypts and decrypts strings (UTF-8 text, Base64 cipher text) with the framework's symmetric algorithms.
    /// </summary>
    internal static class Cryptography
    {
        public static string EncryptString(string value, CryptoAlgorithm algorithm, byte[] key, byte[] iv)
        {
            if (algorithm == CryptoAlgorithm.None)
            {
                return value;
            }
            using (SymmetricAlgorithm symmetricAlgorithm = CreateAlgorithm(algorithm))
            using (ICryptoTransform transform = symmetricAlgorithm.CreateEncryptor(key, iv))
            {
                byte[] plain = Encoding.UTF8.GetBytes(value);
                return Convert.ToBase64String(transform.TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        public static string DecryptString(string value, CryptoAlgorithm algorithm, byte[] key, byte[] iv)
        {
            if (algorithm == CryptoAlgorithm.None)
            {
                return value;
            }
            using (SymmetricAlgorithm symmetricAlgorithm = CreateAlgorithm(algorithm))
            using (ICryptoTransform transform = symmetricAlgorithm.CreateDecryptor(key, iv))
            {
                byte[] cipher = Convert.FromBase64String(value);
                return Encoding.UTF8.GetString(transform.TransformFinalBlock(cipher, 0, cipher.Length));
            }
        }

        private static SymmetricAlgorithm CreateAlgorithm(CryptoAlgorithm algorithm)
        {
            string name;
            switch (algorithm)
            {
                case CryptoAlgorithm.DES: name = CryptoAlgorithmName.DES; break;
                case CryptoAlgorithm.Rijndael: name = CryptoAlgorithmName.Rijndael; break;
                case CryptoAlgorithm.TripleDES: name = CryptoAlgorithmName.TripleDES; break;
                default: name = CryptoAlgorithmName.RC2; break;
            }
            return SymmetricAlgorithm.Create(name);
        }
    }
}
