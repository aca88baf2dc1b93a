using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Autodesk.Factory.Utils
{
    /// <summary>The MD5 hash of a text, as lowercase hexadecimal.</summary>
    public static class MD5Util
    {
        public static string CalcMD5(string text)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
        }
    }

    /// <summary>The CRC-32 of a file's content, as eight hexadecimal digits (it changes when the file does).</summary>
    public static class CrcUtil
    {
        static readonly uint[] s_table = Enumerable.Range(0, 256).Select(n =>
        {
            var c = (uint)n;
            for (var k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            return c;
        }).ToArray();

        public static string CalcCrc(string filePath)
        {
            var crc = 0xFFFFFFFF;
            foreach (var b in File.ReadAllBytes(filePath))
                crc = s_table[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return (crc ^ 0xFFFFFFFF).ToString("X8");
        }
    }
}
