/*
 * SignatureChecker and its nested SignatureBlock struct each guard their own initialisation with
 * the same test: take the public key token of the assembly holding the type, Base64-encode it, run
 * it through Encryption.Encryptor.Encrypt with a second argument from
 * StringDecoder.DecodeBase64Unicode, and compare with a decoded constant. Any mismatch throws
 * DivideByZeroException, which surfaces as TypeInitializationException on that and every later use
 * of the type. The two checks are independent, since the struct's constructor only runs when one
 * of its static members is first accessed.
 */
using System;
using System.Reflection;

internal class SignatureChecker
{
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    static SignatureChecker()
    {
        // Runs once, before the first use of SignatureChecker; the expected constant differs from
        // the nested struct's.
        if (Encryption.Encryptor.Encrypt(System.Convert.ToBase64String(((AssemblyName)GetAssemblyName(typeof(SignatureChecker).Assembly)).GetPublicKeyToken()), StringDecoder.DecodeBase64Unicode("aACMADUANwA3AI4AkwA1AJQAZQB1ADgANAA4AGsAhgBxAHQA")) != StringDecoder.DecodeBase64Unicode("ZQBPAFoAdABWADIAcgBlAGUANQBNAGkASgBYADMAagBtAFEATwBPAGYALwB2AHEAaQArAFAAeAAwAGUATgA0AGEAZwBIAGMAMgBHAGIAVAByAEsAWQA9AA=="))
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
    /// Size = 13 with explicit layout gives this fieldless struct a 13-byte footprint.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit, Pack = 1, Size = 13)]
    private struct SignatureBlock
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static SignatureBlock()
        {
            // Uses the struct's own GetAssemblyName and ToBase64 rather than the outer class's
            // helpers.
            if (Encryption.Encryptor.Encrypt((string)ToBase64(((AssemblyName)GetAssemblyName(typeof(SignatureChecker.SignatureBlock).Assembly)).GetPublicKeyToken()), StringDecoder.DecodeBase64Unicode("")) != StringDecoder.DecodeBase64Unicode("ZwB6ACsAegB4AHQAUwBSAGUAcwBiAEMAdQAvADYANgBWAE0ASQBYADIATgBLAGoARAA4AHEAVABBAEYAQwA0ADgAbwBWAHUASQB2AGUARgB5AGkAawA9AA=="))
            {
                throw new DivideByZeroException();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetAssemblyName(object assembly)
        {
            return ((Assembly)assembly).GetName();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ToBase64(byte[] data)
        {
            return Convert.ToBase64String(data);
        }
    }
}
