/*
 * Encrypts an XML element to bytes with AES and decrypts bytes back to an element, using one
 * process-wide key and IV stored as static delegates by SetKey and SetIv. Both setters must run
 * before either conversion, or the conversion throws InvalidOperationException.
 */
using System.Security.Cryptography;
using System.Xml.Linq;

internal static class AesXmlCipher
{
    private static Func<byte[]> _key;
    private static Func<byte[]> _iv;

    internal static void SetKey(byte[] key)
    {
        _key = () => key;
    }

    internal static void SetIv(byte[] iv)
    {
        _iv = () => iv;
    }

    public static byte[] SerializeAndEncrypt(XElement xml)
    {
        if (_key == null || _iv == null)
        {
            throw new InvalidOperationException("Encryption key and IV have not been initialized.");
        }

        using var aes = Aes.Create();
        using var encryptor = aes.CreateEncryptor(_key(), _iv());
        using var memoryStream = new MemoryStream();
        using var xmlStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);
        xml.Save(xmlStream);
        // Writes the final padded block. Without it, the last block would be missing from the
        // buffer.
        xmlStream.FlushFinalBlock();
        memoryStream.Position = 0;
        return memoryStream.ToArray();
    }

    public static XElement DecryptToElement(byte[] encrypted)
    {
        if (_key == null || _iv == null)
        {
            throw new InvalidOperationException("Encryption key and IV have not been initialized.");
        }

        using var aes = Aes.Create();
        using var decryptor = aes.CreateDecryptor(_key(), _iv());
        using var memoryStream = new MemoryStream();
        using var xmlStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Write);
        xmlStream.Write(encrypted);
        xmlStream.FlushFinalBlock();
        // Rewinds the buffer so XElement.Load reads the decrypted XML from its start rather than
        // from its end.
        memoryStream.Position = 0;
        return XElement.Load(memoryStream);
    }
}
