/*
 * The static constructor compares a transformed public key token of the containing assembly with a
 * decoded constant and throws DivideByZeroException on mismatch, which leaves the class unusable
 * from then on. Each step, from type-handle lookup through Base64 to the string comparison, goes
 * through a small non-inlined helper that passes values as object or raw types.
 */
using System;
using System.Reflection;

internal class PublicKeyGuard
{
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    static PublicKeyGuard()
    {
        // Evaluation runs inside out: handle to Type, Type to assembly name, name to token bytes,
        // bytes to Base64, then Encrypt, then IsDifferent against the decoded constant.
        if (IsDifferent(Encryption.Encryptor.Encrypt((string)ToBase64(ReadPublicKeyToken(TypeFromHandle(typeof(PublicKeyGuard).TypeHandle).Assembly.GetName())), StringDecoder.DecodeBase64Unicode("kACGAHIAiwCKAGIAkgBiAGoAigCRAIsAkgCWAGIANABuAHkA")), StringDecoder.DecodeBase64Unicode("")))
        {
            throw new DivideByZeroException();
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static Type TypeFromHandle(RuntimeTypeHandle handle)
    {
        return Type.GetTypeFromHandle(handle);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static byte[] ReadPublicKeyToken(object assemblyName)
    {
        return ((AssemblyName)assemblyName).GetPublicKeyToken();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static object ToBase64(byte[] data)
    {
        return Convert.ToBase64String(data);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static bool IsDifferent(object first, object second)
    {
        // Both arguments are cast to string, so any other type throws InvalidCastException; the
        // operator compares by ordinal value, and two nulls count as equal.
        return (string)first != (string)second;
    }
}
