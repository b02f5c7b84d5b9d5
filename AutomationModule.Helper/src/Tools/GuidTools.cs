/*
 * Treats a GUID as a 128-bit counter and adds one to it, carrying from the last displayed byte
 * toward the first.
 */
using System;

namespace AutomationModule.Helper.Tools;

/// <summary>
/// Increments a GUID sequentially, byte order 10-32-54-76-98-FE-DC-BA.
/// </summary>
internal static class GuidTools
{
    /// <summary>
    /// ToByteArray stores the first three groups little-endian, so this order visits the bytes as
    /// they appear in the text form, from right to left.
    /// </summary>
    private static readonly int[] ByteOrder = { 15, 14, 13, 12, 11, 10, 9, 8, 6, 7, 4, 5, 0, 1, 2, 3 };

    public static Guid Increment(Guid guid)
    {
        var bytes = guid.ToByteArray();
        var carry = true;

        for (var index = 0; index < ByteOrder.Length && carry; index++)
        {
            var byteIndex = ByteOrder[index];
            // The post-increment compares the old value with the new one, so only a wrap from FF
            // to 00 sets carry and moves on to the next byte. For example, 7F becomes 80 and stops
            // the loop.
            carry = bytes[byteIndex]++ > bytes[byteIndex];
        }

        return new Guid(bytes);
    }
}
