// Stand-in for SimpleZip's Zip: text compressed with zlib (System.IO.Compression) and Base64 encoded.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Assets.SimpleZip
{
    public static class Zip
    {
        public static string CompressToString(string text)
        {
            var output = new MemoryStream();
            using (var zlib = new ZLibStream(output, CompressionLevel.Optimal))
            {
                var bytes = Encoding.UTF8.GetBytes(text);
                zlib.Write(bytes, 0, bytes.Length);
            }
            return Convert.ToBase64String(output.ToArray());
        }

        public static string Decompress(string text)
        {
            var output = new MemoryStream();
            using (var zlib = new ZLibStream(new MemoryStream(Convert.FromBase64String(text)), CompressionMode.Decompress))
                zlib.CopyTo(output);
            return Encoding.UTF8.GetString(output.ToArray());
        }
    }
}
