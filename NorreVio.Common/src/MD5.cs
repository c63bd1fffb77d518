/*
 * Computes the MD5 digest in managed code. Calculate pads the input into 64-byte blocks and runs
 * the 64 mixing steps on each block, using the shift and sine-constant tables. It then prints the
 * four state words as hex.
 */
namespace NorreVio.Common;

/// <summary>
/// MD5 digest (RFC 1321) in managed code, because the framework's MD5 does not run in the browser.
/// </summary>
public static class MD5
{
    /// <summary>
    /// Left-rotation amount for each of the 64 steps, with four amounts repeating through each
    /// group of 16 steps.
    /// </summary>
    private static readonly int[] _shifts =
    {
        7, 12, 17, 22, 7, 12, 17, 22, 7, 12, 17, 22, 7, 12, 17, 22,
        5, 9, 14, 20, 5, 9, 14, 20, 5, 9, 14, 20, 5, 9, 14, 20,
        4, 11, 16, 23, 4, 11, 16, 23, 4, 11, 16, 23, 4, 11, 16, 23,
        6, 10, 15, 21, 6, 10, 15, 21, 6, 10, 15, 21, 6, 10, 15, 21
    };

    /// <summary>
    /// Built once: step i uses floor(|sin(i + 1)| × 2^32), so step 0 gets 0.8415 × 4294967296,
    /// which is 3614090360.
    /// </summary>
    private static readonly uint[] _constants = Enumerable.Range(0, 64)
        .Select(i => (uint)(long)Math.Floor(Math.Abs(Math.Sin(i + 1)) * 4294967296.0))
        .ToArray();

    /// <summary>
    /// The digest of <paramref name="data"/> as 32 lowercase hex digits.
    /// </summary>
    public static string Calculate(byte[] data)
    {
        if (data == null) throw new ArgumentNullException(nameof(data));

        // The smallest multiple of 64 that holds the data, the 0x80 marker and the 8-byte bit
        // length. For example, 55 bytes give 64 and 56 bytes give 128; the new array leaves the
        // gap zero-filled.
        var paddedLength = (data.Length + 8) / 64 * 64 + 64;
        var message = new byte[paddedLength];
        Array.Copy(data, message, data.Length);
        message[data.Length] = 0x80;
        BitConverter.TryWriteBytes(message.AsSpan(paddedLength - 8), (ulong)data.Length * 8);

        uint a0 = 0x67452301, b0 = 0xefcdab89, c0 = 0x98badcfe, d0 = 0x10325476;
        var words = new uint[16];
        for (var chunk = 0; chunk < paddedLength; chunk += 64)
        {
            for (var i = 0; i < 16; i++) words[i] = BitConverter.ToUInt32(message, chunk + i * 4);

            uint a = a0, b = b0, c = c0, d = d0;
            for (var i = 0; i < 64; i++)
            {
                uint f;
                int g;
                if (i < 16) { f = (b & c) | (~b & d); g = i; }
                else if (i < 32) { f = (d & b) | (~d & c); g = (5 * i + 1) % 16; }
                else if (i < 48) { f = b ^ c ^ d; g = (3 * i + 5) % 16; }
                else { f = c ^ (b | ~d); g = 7 * i % 16; }

                f += a + _constants[i] + words[g];
                a = d;
                d = c;
                c = b;
                // The rotated sum goes into b, while a, c and d take the old d, b and c. Shift
                // amounts run from 4 to 23, so neither shift is ever by 32.
                b += (f << _shifts[i]) | (f >> (32 - _shifts[i]));
            }

            a0 += a; b0 += b; c0 += c; d0 += d;
        }

        return string.Concat(new[] { a0, b0, c0, d0 }
            .SelectMany(BitConverter.GetBytes)
            .Select(x => x.ToString("x2")));
    }
}
