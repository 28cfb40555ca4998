// Stand-in for the host's byte tools (Utility.Tools): raw DEFLATE compression, as used for SAML tokens.
using System.IO;
using System.IO.Compression;

namespace Utility
{
    public static class Tools
    {
        public static byte[] DeflateData(byte[] data)
        {
            using (var output = new MemoryStream())
            {
                using (var deflate = new DeflateStream(output, CompressionLevel.Optimal, true))
                {
                    deflate.Write(data, 0, data.Length);
                }
                return output.ToArray();
            }
        }
    }
}
