/*
 * Decompresses a GZip byte array by copying the whole stream from memory into a new array and
 * returning it.
 */
using System.IO;
using System.IO.Compression;

public static class CompressionHelper
{
    public static byte[] DecompressBytes(byte[] data)
    {
        using (var input = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
        using (var output = new MemoryStream())
        {
            input.CopyTo(output);
            return output.ToArray();
        }
    }
}
