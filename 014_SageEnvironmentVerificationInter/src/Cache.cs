/*
 * Caches the outcome of an environment verification in the current user's registry, keyed by a
 * context string. Callers set ContextKey first, fill NewSuccessResult and
 * NewNonCachedChecksActivationInformation, then call Commit, which writes the success string and
 * an encrypted XML list of activation info side by side under one registry key. The Current
 * properties return data only when both values are present, so a half-written pair reads as empty.
 * Clear removes that registry key with every value stored under it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.XPath;
using Microsoft.Win32;
using Sage.LinkedSourceCodeFiles;

namespace Sage.Environment.Verification.Internal
{
  internal static class Cache
  {
    private static string _contextKey = null;

    public static string ContextKey
    {
      get { return _contextKey; }
      set { _contextKey = value; }
    }

    public static string CurrentSuccessResult
    {
      get 
      {
        // Both registry value names are built from the context key, so without one there is no
        // name to look up.
        if (string.IsNullOrEmpty(_contextKey))
        {
          throw new InvalidOperationException();
        }

        string value=string.Empty;
        using (RegistryKey key = Registry.CurrentUser.OpenSubKey(SVRegistry.RegistryKey, false))
        {
          // If not cached info for non-cached check exists, don't read success result
          if (key != null && !string.IsNullOrEmpty((string)key.GetValue(NonCachedActivationInfoResultValueName, string.Empty)))
          {
            value = (string)key.GetValue(SuccessResultValueName, string.Empty);
          }
        }
        // Empty string when the registry key is missing or either of the two paired values is
        // absent or empty.
        return value;
      }
    }

    private static string SuccessResultValueName
    {
      get 
      {
        return _contextKey;
      }
    }

    private static string _newSuccessResult = null;
    public static string NewSuccessResult
    {
      get { return _newSuccessResult; }
      set { _newSuccessResult = value; }
    }

    public static ReadOnlyCollection<ActivationInfo> CurrentNonCachedChecksActivationInformation
    {
      get
      {
        if (string.IsNullOrEmpty(_contextKey))
        {
          throw new InvalidOperationException();
        }

        string value=null;
        using (RegistryKey key = Registry.CurrentUser.OpenSubKey(SVRegistry.RegistryKey, false))
        {
          // If no success result exists, don't read cached info for non-cached checks
          if (key != null && !string.IsNullOrEmpty((string)key.GetValue(SuccessResultValueName, string.Empty)))
          {
            value = (string)key.GetValue(NonCachedActivationInfoResultValueName, string.Empty);
          }
        }
        // When the key or the success result is missing, value stays null and
        // DecryptActivationInfo returns an empty collection.
        return DecryptActivationInfo(value);
      }
    }

    private static string NonCachedActivationInfoResultValueName 
    {
      get
      {
        // For a context key "ABC12345" this gives "ABC12345-NonCachedActivationInfo", distinct
        // from the success-result value, which is named by the bare key.
        return _contextKey + "-NonCachedActivationInfo";
      }
    }

    /// <summary>
    /// Starts as an empty collection, so a Commit without a prior set writes a root element with no
    /// children.
    /// </summary>
    private static ReadOnlyCollection<ActivationInfo> _nonCachedChecksActivationInfo = new List<ActivationInfo>().AsReadOnly();
    public static ReadOnlyCollection<ActivationInfo> NewNonCachedChecksActivationInformation 
    {
      get { return _nonCachedChecksActivationInfo; }
      set { _nonCachedChecksActivationInfo = value; }
    }

    public static void Commit()
    {
      // CreateSubKey opens the key for writing, creating it if absent; if NewSuccessResult is
      // still null, the first SetValue throws ArgumentNullException and neither value is written.
      using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SVRegistry.RegistryKey))
      {
        // Write success result
        key.SetValue(SuccessResultValueName, NewSuccessResult);

        // Write activation informatin for non-cached checks comprising result in XML structure encrypting it to
        // be sure noone can manipulated the values
        key.SetValue(NonCachedActivationInfoResultValueName, EncryptActivationInfo(_nonCachedChecksActivationInfo));
      }
    }

    public static void Clear()
    {
      // Passing false means no exception is thrown when the key does not exist.
      Registry.CurrentUser.DeleteSubKey(SVRegistry.RegistryKey, false);
    }

    private static string EncryptActivationInfo(ReadOnlyCollection<ActivationInfo> activationInfo)
    {
      StringBuilder sb = new StringBuilder();
      using (XmlTextWriter xw = new XmlTextWriter(new StringWriter(sb, Thread.CurrentThread.CurrentUICulture)))
      {
        xw.Formatting = Formatting.None;
        // Writes an XML declaration with standalone="yes" before the root element.
        xw.WriteStartDocument(true);
        xw.WriteStartElement(Constants.RootElementName);

        foreach (ActivationInfo info in activationInfo)
        {
          info.AsXmlFragment(xw);
        }

        xw.WriteEndElement();
        xw.WriteEndDocument();
      }

      // The DES key is the first eight characters of the context key as ASCII bytes, giving the
      // eight bytes DES needs; a context key shorter than eight characters makes Substring throw
      // ArgumentOutOfRangeException. DecryptActivationInfo derives the same key, so stored data
      // decrypts only while the context key keeps the same first eight characters.
      return Cryptography.EncryptString(sb.ToString(), CryptoAlgorithm.DES,
        StringToByteArray(SuccessResultValueName.Substring(0, 8)), CryptoConstants.IV);
    }

    private static ReadOnlyCollection<ActivationInfo> DecryptActivationInfo(string encryptedValue)
    {
      List<ActivationInfo> retVal = new List<ActivationInfo>();
      if (!string.IsNullOrEmpty(encryptedValue))
      {
        string xml = Cryptography.DecryptString(encryptedValue, CryptoAlgorithm.DES,
          StringToByteArray(SuccessResultValueName.Substring(0, 8)), CryptoConstants.IV);

        XmlDocument doc = new XmlDocument();
        // With no resolver, LoadXml does not fetch external DTDs or entities referenced by the
        // decrypted text.
        doc.XmlResolver = null;
        doc.LoadXml(xml);
        XPathNavigator navigator = doc.CreateNavigator();
        // Selects every activation-info element that is a direct child of a root element, in
        // document order, matching the structure EncryptActivationInfo writes.
        XPathNodeIterator iterator = navigator.Select(
          string.Format("//{0}/{1}", Constants.RootElementName, Constants.ActivationInfoElementName));
        while (iterator.MoveNext())
        {
          retVal.Add(ActivationInfo.FromXml(iterator.Current.UnderlyingObject as XmlNode));
        }
      }

      return retVal.AsReadOnly();
    }

    private static byte[] StringToByteArray(string inputString)
    {
      byte[] retVal;
      // ASCII gives one byte per character, turning non-ASCII characters into '?', so the array
      // length equals the string length.
      retVal = new byte[Encoding.ASCII.GetByteCount(inputString)];
      System.Text.Encoding.ASCII.GetBytes(inputString.ToCharArray(), 0, inputString.Length, retVal, 0);
      return retVal;
    }
  }
}
