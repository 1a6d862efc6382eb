/*
 * Turns a string into Base64 ciphertext by encrypting its UTF-16 bytes with Rijndael under a key
 * and IV, both derived from a password and the fixed salt. The small wrappers forward to Encoding,
 * DeriveBytes and Stream calls through object parameters, so an argument of the wrong type throws
 * InvalidCastException at the cast.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

namespace Encryption
{
  internal class Encryptor
  {
    // Placeholder: set the real 13-byte salt here.
    private static readonly byte[] Salt = new byte[13];

    internal static bool IsTrue()
    {
      return true;
    }

    internal static bool IsFalse()
    {
      return false;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static byte[] GetEncodingBytes(object obj, object obj2)
    {
      return ((System.Text.Encoding) obj).GetBytes((string) obj2);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static byte[] DeriveKeyBytes(object obj, int i)
    {
      return ((System.Security.Cryptography.DeriveBytes) obj).GetBytes(i);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void WriteToStream(object obj, byte[] buffer, int offset, int count)
    {
      ((System.IO.Stream) obj).Write(buffer, offset, count);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string Encrypt(string strKey, string strSecret)
    {
      byte[] originalBytes = GetEncodingBytes((object) Encoding.Unicode, (object) strKey);
      // The 32-byte key must be read before the 16-byte IV, because each GetBytes call continues
      // the same derived stream, so swapping the two calls changes both values.
      PasswordDeriveBytes passwordDeriveBytes = new PasswordDeriveBytes(strSecret, Salt);
      byte[] key = passwordDeriveBytes.GetBytes(32);
      byte[] initVector = DeriveKeyBytes((object) passwordDeriveBytes, 16);
      MemoryStream memoryStream = new MemoryStream();
      Rijndael rijndael = Rijndael.Create();
      rijndael.Key = key;
      rijndael.IV = initVector;
      CryptoStream cryptoStream = new CryptoStream((Stream) memoryStream, rijndael.CreateEncryptor(), CryptoStreamMode.Write);
      WriteToStream((object) cryptoStream, originalBytes, 0, originalBytes.Length);
      // Closing writes the final padded block into memoryStream, and reading the array before this
      // would drop that block. For example, 5 characters give 10 bytes, which pad to 16 bytes and
      // then 24 Base64 characters.
      cryptoStream.Close();
      byte[] array2 = memoryStream.ToArray();
      string value = Convert.ToBase64String(array2);
      return value;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static Type ResolveType(RuntimeTypeHandle runtimeTypeHandle)
    {
      return Type.GetTypeFromHandle(runtimeTypeHandle);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool NotEqual(object first, object second)
    {
      // The casts select the string operator, so this compares contents, not references.
      return (string) first != (string) second;
    }
  }
}
