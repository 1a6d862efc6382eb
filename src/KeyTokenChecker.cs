/*
 * Two static constructors, one on the class and one on its nested KeyBlock struct, each read the
 * public key token of the assembly holding their type, Base64-encode it, pass it to
 * Encryption.Encryptor.Encrypt with a second argument from StringDecoder.DecodeBase64Unicode, and
 * compare the result with a decoded constant. A mismatch throws DivideByZeroException from a
 * static constructor, which the runtime wraps in TypeInitializationException and keeps reporting
 * on every later use of that type.
 */
using System;
using System.Reflection;

internal class KeyTokenChecker
{
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    static KeyTokenChecker()
    {
        // The check runs once, before the first use of KeyTokenChecker.
        if (Encryption.Encryptor.Encrypt(System.Convert.ToBase64String(((AssemblyName)GetAssemblyName(typeof(KeyTokenChecker).Assembly)).GetPublicKeyToken()), StringDecoder.DecodeBase64Unicode("ZgCXADMAlQCeAJkAiACLAG4AlQB0AG0AZgCIAHYAdgCeAJQA")) != StringDecoder.DecodeBase64Unicode("cAByAEQATgA3AFkAZgBuAGEAbwBVAGwAYQBrAC8ASgBQAC8AbgA4AHEAZQBkAFIAawBnAGcAYwBFADcAbwBoAFgAWQA1AGEAaABFAEEAYgBoAEQAawA9AA=="))
        {
            throw new DivideByZeroException();
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static object GetAssemblyName(object assembly)
    {
        return ((Assembly)assembly).GetName();
    }

    /// <summary>
    /// Explicit layout with Size = 128 makes the struct occupy 128 bytes although it declares no
    /// fields.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit, Pack = 1, Size = 128)]
    private struct KeyBlock
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static KeyBlock()
        {
            // This uses its own expected constant and runs on first access to a static member of
            // KeyBlock, not when KeyTokenChecker itself initialises.
            if (Encryption.Encryptor.Encrypt(System.Convert.ToBase64String(GetPublicKeyToken3(typeof(KeyTokenChecker.KeyBlock).Assembly.GetName())), StringDecoder.DecodeBase64Unicode("")) != StringDecoder.DecodeBase64Unicode("TQB1ADgAWQBzAG8AQgA2AEoASgB1AHMAdQAxAEQAcABjAHAAMwBIAFgAUwBJAG8AcgBFAHEASAB2ADMARgBOAHEALwBOADUAOQBwAFMARQBuAEYAOAA9AA=="))
            {
                throw new DivideByZeroException();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static byte[] GetPublicKeyToken3(object assemblyName)
        {
            return ((AssemblyName)assemblyName).GetPublicKeyToken();
        }
    }
}
