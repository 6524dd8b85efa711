/*
 * Round-trips text through gzip so it can be stored as a string. Compress encodes the text as
 * UTF-8, gzips it and returns Base64, and Decompress reverses those steps in the opposite order.
 * Both methods return the input untouched when the mode is None.
 */
using System.IO;
using System.Text;

namespace CI.QuickSave.Core.Util
{
    public class Compression
    {
        public static string Compress(string value, CompressionMode compressionMode)
        {
            // Any mode other than None takes the gzip path, so Decompress must be given the same
            // mode that Compress used.
            if (compressionMode == CompressionMode.None)
            {
                return value;
            }

            byte[] bytes = Encoding.UTF8.GetBytes(value);
            using (MemoryStream inputStream = new MemoryStream(bytes))
            using (MemoryStream outputStream = new MemoryStream())
            {
                // The inner using closes the gzip stream before ToArray is called, which flushes
                // the last compressed block and the gzip trailer; reading outputStream any earlier
                // would give truncated data.
                using (System.IO.Compression.GZipStream compressStream = new System.IO.Compression.GZipStream(outputStream, System.IO.Compression.CompressionMode.Compress))
                {
                    inputStream.CopyTo(compressStream);
                }
                return System.Convert.ToBase64String(outputStream.ToArray());
            }
        }

        public static string Decompress(string value, CompressionMode compressionMode)
        {
            if (compressionMode == CompressionMode.None)
            {
                return value;
            }

            // Input that is not valid Base64 throws FormatException here, before any decompression
            // starts.
            byte[] bytes = System.Convert.FromBase64String(value);
            using (MemoryStream inputStream = new MemoryStream(bytes))
            using (MemoryStream outputStream = new MemoryStream())
            {
                using (System.IO.Compression.GZipStream decompressStream = new System.IO.Compression.GZipStream(inputStream, System.IO.Compression.CompressionMode.Decompress))
                {
                    decompressStream.CopyTo(outputStream);
                }
                return Encoding.UTF8.GetString(outputStream.ToArray());
            }
        }
    }
}
