using System;

namespace Alrora.Core
{
    /// <summary>
    /// Marks what is stored encrypted. On a string property the serializer's encryption converter
    /// encrypts the value on write and decrypts it on read.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public class EncryptedAttribute : Attribute
    {
    }
}
