using System.IO;

/// <summary>Decrypts the embedded string table: each byte was XORed with (0xA5 ^ its position) by the build (ResourceStrings.targets).</summary>
internal static class StreamCipher
{
    internal static Stream Decrypt(Stream input)
    {
        var plain = new MemoryStream();
        input.CopyTo(plain);
        byte[] data = plain.GetBuffer();
        for (int i = 0; i < plain.Length; i++)
            data[i] ^= (byte)(0xA5 ^ i);
        plain.Position = 0;
        return plain;
    }
}
