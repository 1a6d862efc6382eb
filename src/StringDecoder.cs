/*
 * DecodeBase64Unicode, which the checker classes call, turns a Base64 literal into text by reading
 * its bytes as UTF-16 little-endian pairs. InvertCharacters maps each character to 255 minus its
 * low byte. Every primitive step, such as length, indexing, concatenation and encoding lookup,
 * goes through a small non-inlined helper that passes values as object.
 */
using System;
using System.Text;

internal class StringDecoder
{
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static string InvertCharacters(string text)
    {
        var result = "";
        // The output has exactly one character per input character.
        for (var index = 0; index < GetLength(text); index++)
        {
            // The cast to byte keeps only the low 8 bits, so 'A' (65) becomes 190, and U+0141
            // (321) also reduces to 65 and becomes 190.
            result = (string)ConcatObjects(result, (object)(char)(255 - (byte)CharAt(text, index)));
        }

        return result;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static string DecodeBase64Unicode(string text)
    {
        var bytes = FromBase64(text);
        // Encoding.Unicode reads each byte pair low byte first, so "QQA=" gives bytes 0x41 0x00
        // and returns "A".
        return (string)GetString(GetUnicodeEncoding(), bytes, 0, bytes.Length);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static char CharAt(object text, int index)
    {
        return ((string)text)[index];
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static object ConcatObjects(object first, object second)
    {
        // string.Concat(object, object) uses each argument's ToString and treats null as an empty
        // string.
        return string.Concat(first, second);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static int GetLength(object text)
    {
        return ((string)text).Length;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static byte[] FromBase64(object text)
    {
        return Convert.FromBase64String((string)text);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static object GetUnicodeEncoding()
    {
        return Encoding.Unicode;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static object GetString(object encoding, byte[] bytes, int index, int count)
    {
        return ((Encoding)encoding).GetString(bytes, index, count);
    }
}
