using System;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Alrora.Core
{
  /// <summary>
  /// Base class for custom classes that contain key value pairs. The base class provides decryption support for the key value pairs when
  /// Get Value is used.
  /// </summary>
  public class BaseCustomClassWithKeyValuePairs : IKeyValuePairs
  {
    /// <summary>
    /// Keys are compared ordinal and case-insensitive, so "Password" and "password" are the same
    /// entry.
    /// </summary>
    private readonly Dictionary<string, string> m_KeyValuePairs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

    private IDecryption m_DecryptionProvider;

    /// <summary>
    /// Collection of the key value pairs stored in the export 
    /// </summary>
    public Dictionary<string, string> KeyValuePairs
    {
      get { return m_KeyValuePairs; }
    }

    /// <summary>
    /// Method to get decrypted value 
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public string GetValue(string key)
    {
      // The provider is fetched once, on the first call, and then reused.
      if (m_DecryptionProvider == null) m_DecryptionProvider = ServiceProvider.GetInstance<IDecryption>();

      string value;
      // A missing key throws instead of returning null, so callers must check for the key
      // themselves if it is optional.
      if (!KeyValuePairs.TryGetValue(key, out value))
        throw new KeyNotFoundException($"Key '{key}' not found.");

      // Every stored value goes through decryption, so values have to be stored in encrypted form.
      return m_DecryptionProvider.DecryptToString(value);

    }
  }


}
