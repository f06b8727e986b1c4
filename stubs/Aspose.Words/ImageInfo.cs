/*
 * A stand-in for Aspose.Words (paid licence, not used here): reads the kind, pixel size and
 * resolution of a picture from its first bytes (PNG, JPEG, GIF, BMP; TIFF kind only).
 */
using System;

namespace Aspose.Words
{
    internal static class ImageInfo
    {
        /// <summary>Returns the content type, or null for a kind not known here; size 0 when not read.</summary>
        internal static string Read(byte[] b, out double width, out double height, out double dpiX, out double dpiY)
        {
            width = height = 0;
            dpiX = dpiY = 96;
            if (24 <= b.Length && 0x89 == b[0] && 'P' == b[1] && 'N' == b[2] && 'G' == b[3])
            {
                width = BigEndian(b, 16);
                height = BigEndian(b, 20);
                for (int i = 8; i + 8 < b.Length; )
                {
                    int len = (int)BigEndian(b, i);
                    string type = System.Text.Encoding.ASCII.GetString(b, i + 4, 4);
                    if ("pHYs" == type && i + 17 < b.Length && 1 == b[i + 16])
                    {
                        dpiX = Math.Max(1, BigEndian(b, i + 8) * 0.0254);
                        dpiY = Math.Max(1, BigEndian(b, i + 12) * 0.0254);
                    }
                    if ("IDAT" == type || 0 > len) break;
                    i += 12 + len;
                }
                return "image/png";
            }
            if (4 <= b.Length && 0xFF == b[0] && 0xD8 == b[1])
            {
                for (int i = 2; i + 9 < b.Length; )
                {
                    if (0xFF != b[i]) { i++; continue; }
                    int marker = b[i + 1];
                    int len = (b[i + 2] << 8) | b[i + 3];
                    if (0xE0 == marker && i + 16 < b.Length && 'J' == b[i + 4] && 0 < b[i + 11])
                    {
                        double x = (b[i + 12] << 8) | b[i + 13], y = (b[i + 14] << 8) | b[i + 15];
                        if (0 < x && 0 < y)
                        {
                            dpiX = 1 == b[i + 11] ? x : x * 2.54;
                            dpiY = 1 == b[i + 11] ? y : y * 2.54;
                        }
                    }
                    if (0xC0 <= marker && marker <= 0xCF && 0xC4 != marker && 0xC8 != marker && 0xCC != marker)
                    {
                        height = (b[i + 5] << 8) | b[i + 6];
                        width = (b[i + 7] << 8) | b[i + 8];
                        break;
                    }
                    i += 2 + len;
                }
                return "image/jpeg";
            }
            if (10 <= b.Length && 'G' == b[0] && 'I' == b[1] && 'F' == b[2])
            {
                width = b[6] | (b[7] << 8);
                height = b[8] | (b[9] << 8);
                return "image/gif";
            }
            if (26 <= b.Length && 'B' == b[0] && 'M' == b[1])
            {
                width = Math.Abs(BitConverter.ToInt32(b, 18));
                height = Math.Abs(BitConverter.ToInt32(b, 22));
                if (46 <= b.Length && 0 < BitConverter.ToInt32(b, 38) && 0 < BitConverter.ToInt32(b, 42))
                {
                    dpiX = BitConverter.ToInt32(b, 38) * 0.0254;
                    dpiY = BitConverter.ToInt32(b, 42) * 0.0254;
                }
                return "image/bmp";
            }
            if (4 <= b.Length && (('I' == b[0] && 'I' == b[1]) || ('M' == b[0] && 'M' == b[1])))
                return "image/tiff";
            return null;
        }

        private static double BigEndian(byte[] b, int i)
        {
            return (uint)((b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3]);
        }
    }
}
