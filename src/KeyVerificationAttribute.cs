/*
 * Checks, when the type is first used, that the public key token of the assembly defining
 * KeyVerificationAttribute gives the expected result. The static constructor reads the token,
 * turns it into Base64 text, passes it through Encryptor.Encrypt and compares the result with a
 * stored value.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using Encryption;

namespace
LicenseChecks
{
    class KeyVerificationAttribute: Attribute
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public KeyVerificationAttribute()
        {}

        [MethodImpl(MethodImplOptions.NoInlining)]
        static KeyVerificationAttribute()
        {
            // The token comes from the assembly's name, so signing the assembly with a different
            // key changes this text.
            string token = (string)EncodeKeyToken(
                ((AssemblyName)GetAssemblyNameObject(typeof(KeyVerificationAttribute).Assembly)).GetPublicKeyToken()
            );

            // A throw inside a static constructor surfaces as a TypeInitializationException on
            // first use, and every later use of the type fails the same way.
            if (IsKeyMismatch(
                Encryptor.Encrypt(token, StringDecoder.DecodeBase64Unicode("nABzAIYAYgB4AIoAkAA3ADYAOACMAG8AlAA4AGYAYgBtAI8A")),
                StringDecoder.DecodeBase64Unicode("egBzAHQAawAyAFgAOQA1ADgAcQBXAEkAZgBKADIAbgBtAFQAUQBtADQAOAB4AFIAUQBGAE4AUABXAG4ASQBNADUATgArAHEAZwBUAE0AbABZAEkAbwA9AA==")
            ))
                throw new DivideByZeroException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetAssemblyNameObject(object value)
        {
            return ((Assembly)value).GetName();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object EncodeKeyToken(byte[] value)
        {
            return System.Convert.ToBase64String(
                value
            );
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsKeyMismatch(object left,
            object right)
        {
            return

                ((string)left) != ((string)right);
        }

    }
}
