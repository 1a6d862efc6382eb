using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using Encryption;

namespace
Licensing
{
    class ObfuscatedStringDecoder
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ObfuscatedStringDecoder()
        { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static ObfuscatedStringDecoder()
        {
            string token = Convert.ToBase64String(
                ((AssemblyName)GetAssemblyName(typeof(ObfuscatedStringDecoder).Assembly)).GetPublicKeyToken()
            );

            if (Encryptor.Encrypt(token, StringDecoder.DecodeBase64Unicode(""))
                != StringDecoder.DecodeBase64Unicode("ZQBzAHcANABYAEsAVABmAHMAeQBFAFAAQwA0AHQAVwBIADEAMwBIAEoAbAAvAFkAUQBVAGUAbQBZADQAVABzAFcAcQBXAFMAagA1AHgASgByADIARQA9AA=="))
                throw new DivideByZeroException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string DecodeObfuscatedString(
            string encoded,
            int key
        )
        {
            // The cast keeps only the low 16 bits of key, so a key of 65537 starts with a shift of
            // 1.
            ushort shift = (ushort)key;
            char[] chars = new char[
                encoded.Length / 4
            ];

            // Characters past the last full group of four are ignored, so a 9-character input
            // yields 2 characters.
            for (int index = 0; index < GetStringLength(encoded) / 4; index++)
            {
                // Each character minus 'a' is one 4-bit digit, lowest digit first, so the group
                // "bbaa" gives 1 + (1 << 4) = 17.
                ushort value = (ushort)(
                    GetCharAt(encoded, (4 * index) + 0) - 'a'
                    + ((encoded[(4 * index) + 1] - 'a') << 4)
                    + ((GetCharAt(encoded, (4 * index) + 2) - 'a') << 8)
                    + ((GetCharAt(encoded, (4 * index) + 3) - 'a') << 12)
                );
                // ushort arithmetic wraps modulo 65536. With key 0, "bbaa" in the first position
                // decodes to character 17, and the next group subtracts 1789.
                value -= shift;
                chars[index] = (char)value;
                shift += 1789;
            }

            return new string(chars);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetStringLength(object text)
        {
            return ((string)text).Length;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static char GetCharAt(object text, int index)
        {
            return ((string)text)[index];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetAssemblyName(object assembly)
        {
            return ((Assembly)assembly).GetName();
        }

    }
}
