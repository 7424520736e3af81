using System;
using System.IO;
using System.Security.Cryptography;

/// <summary>File checksums used to compare files.</summary>
internal static class StringEncryptor
{
    internal static string ComputeFileMd5(string path)
    {
        using (var md5 = MD5.Create())
        using (var stream = File.OpenRead(path))
            return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "");
    }

    internal static class Crc32
    {
        /// <summary>CRC-32 of count bytes from offset (-1: from the start, to the end); -1 when the file can't be read.</summary>
        internal static long ComputeFileCrc(string path, long offset, long count)
        {
            try
            {
                byte[] data = File.ReadAllBytes(path);
                long start = offset < 0 ? 0 : offset;
                // count is clipped to the file end. An offset at or past the end gives an empty
                // range and a result of 0.
                long end = count < 0 ? data.Length : Math.Min(data.Length, start + count);
                uint crc = 0xFFFFFFFF;
                for (long i = start; i < end; i++)
                {
                    crc ^= data[i];
                    for (int k = 0; k < 8; k++)
                        crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
                // Returned as a long so that -1 can't clash with a real CRC.
                return ~crc;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return -1;
            }
        }
    }
}
