/*
 * Performs the same public key token check as the other attribute classes. It does this through a
 * chain of one-step helpers: the type's handle leads to its assembly, then to the assembly's name,
 * then to the token bytes and finally to Base64 text, which Encryptor.Encrypt transforms before it
 * is compared with a stored value.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using Encryption;

namespace
LicenseAttributes
{
    class PublicKeyCheckAttribute: Attribute
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PublicKeyCheckAttribute()
        {}

        [MethodImpl(MethodImplOptions.NoInlining)]
        static PublicKeyCheckAttribute()
        {
            // The handle resolves back to PublicKeyCheckAttribute itself, so the token read is
            // that of the assembly defining this class.
            string token = (string)ToBase64Text(
                GetPublicKeyTokenBytes(
                    GetAssemblyDetails(GetTypeFromHandle(typeof(PublicKeyCheckAttribute).TypeHandle).Assembly)
                )
            );

            // A difference throws from the static constructor, so every use of the type after the
            // first failure also fails.
            if (Encryptor.Encrypt(token, StringDecoder.DecodeBase64Unicode(""))
                != StringDecoder.DecodeBase64Unicode("dwBwAGUAaAArADYARAB0AGgAdQBzAHMARABUAFgAKwAzAHkANQBlAFcANQBEAC8AZwBIADgAaABiAGIAbQBMAHMAVgBHAHQAaABRAHAAeQBHAEIAcwA9AA=="))
                throw new DivideByZeroException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Type GetTypeFromHandle(RuntimeTypeHandle value)
        {
            return Type.GetTypeFromHandle(
                value
            );
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetAssemblyDetails(object assembly)
        {
            return ((Assembly)assembly).GetName();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static byte[] GetPublicKeyTokenBytes(object assemblyName)
        {
            return ((AssemblyName)assemblyName).GetPublicKeyToken();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToBase64Text(byte[] value)
        {
            return Convert.ToBase64String(
                value
            );
        }

    }
}
