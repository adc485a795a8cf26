/*
 * Provides static helpers for moving key material and data between binary and text forms. RSA
 * parameters are written and read as XML elements holding base64 text, and bytes convert to and
 * from two alphabet-based text forms that Encode and Decode choose between. A symmetric key and IV
 * can be wrapped with RSA, and strings or key-value tables can be encrypted with a symmetric
 * algorithm. Two static flags, set in the static constructor and changeable through properties,
 * steer CreateRsaProvider and DeleteFile for every caller in the process. The TRACE define keeps
 * the System.Diagnostics.Trace call in WriteTrace compiled, since Trace methods are conditional on
 * that symbol.
 */
#define TRACE

internal static class CryptoUtilities
{
    /// <summary>
    /// Read by DeleteFile: when true, delete failures are traced and dropped instead of rethrown.
    /// </summary>
    private static bool swallowFileErrors;
    /// <summary>
    /// Read by CreateRsaProvider: when true, the first attempt with the default key container is
    /// skipped and the machine key store path is used directly.
    /// </summary>
    private static bool skipDefaultRsaProvider;
    /// <summary>
    /// Process-wide setting with no locking; a change affects every later call on any thread.
    /// </summary>
    public static bool SwallowFileErrors
    {
        get
        {
            return swallowFileErrors;
        }
        set
        {
            swallowFileErrors = value;
        }
    }
    /// <summary>
    /// Process-wide setting with no locking; a change affects every later CreateRsaProvider call.
    /// </summary>
    public static bool SkipDefaultRsaProvider
    {
        get
        {
            return skipDefaultRsaProvider;
        }
        set
        {
            skipDefaultRsaProvider = value;
        }
    }
    /// <summary>
    /// Produces a short decimal string: null maps to a constant, other text goes through
    /// ComputeHash, and the result is reduced modulo a constant. Because C# % keeps the sign of the
    /// dividend, a negative hash gives a negative remainder, so Math.Abs keeps the minus sign out;
    /// a remainder of -7 becomes "7". InvariantCulture keeps the digits the same on every machine.
    /// </summary>
    public static string HashString(string text)
    {
        int hash = (text == null) ? ConstantDecoder.yyj(0) : ComputeHash(text);
        hash = System.Math.Abs(hash % ConstantDecoder.yyj(25));
        return hash.ToString((System.IFormatProvider)System.Globalization.CultureInfo.InvariantCulture);
    }
    /// <summary>
    /// Copies text, keeping only characters absent from charsToRemove; "a-b c" with "- " gives
    /// "abc". A null text returns null. The decoders below use it to strip separators before
    /// parsing.
    /// </summary>
    public static string RemoveChars(string text, string charsToRemove)
    {
        if (text == null)
        {
            return null;
        }
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        string source = text;
        for (int index = 0; index < source.Length; index++)
        {
            char current = source[index];
            if (charsToRemove.IndexOf(current, 0) < 0)
            {
                builder.Append(current);
            }
        }
        return builder.ToString();
    }
    /// <summary>
    /// Reads the current element's text, strips the characters listed in the MessageTable entry,
    /// then decodes base64; the reader moves past the element, which lets ReadRsaKey's loop go on.
    /// </summary>
    public static byte[] ReadBase64Element(System.Xml.XmlReader reader)
    {
        string content = reader.ReadElementString();
        return System.Convert.FromBase64String(RemoveChars(content, MessageTable.yyd(8990)));
    }
    /// <summary>
    /// Same as the overload above, but ReadElementString throws XmlException unless the current
    /// element has the given name.
    /// </summary>
    public static byte[] ReadBase64Element(System.Xml.XmlReader reader, string elementName)
    {
        string content = reader.ReadElementString(elementName);
        return System.Convert.FromBase64String(RemoveChars(content, MessageTable.yyd(8987)));
    }
    /// <summary>
    /// Writes data as a single base64 text element, which ReadBase64Element can read back.
    /// </summary>
    public static void WriteBase64Element(System.Xml.XmlWriter writer, string elementName, byte[] data)
    {
        writer.WriteElementString(elementName, System.Convert.ToBase64String(data));
    }
    /// <summary>
    /// Writes a wrapper element holding one base64 child per RSA component: modulus and exponent
    /// always, and the six private components only when includePrivateParameters is true.
    /// ExportParameters(true) on a provider holding only a public key throws
    /// CryptographicException.
    /// </summary>
    public static void WriteRsaKey(System.Security.Cryptography.RSACryptoServiceProvider rsa, System.Xml.XmlWriter writer, string elementName, bool includePrivateParameters)
    {
        System.Security.Cryptography.RSAParameters parameters = rsa.ExportParameters(includePrivateParameters);
        writer.WriteStartElement(elementName);
        WriteBase64Element(writer, MessageTable.yyd(8996), parameters.Modulus);
        WriteBase64Element(writer, MessageTable.yyd(9004), parameters.Exponent);
        if (includePrivateParameters)
        {
            WriteBase64Element(writer, MessageTable.yyd(9013), parameters.P);
            WriteBase64Element(writer, MessageTable.yyd(9011), parameters.Q);
            WriteBase64Element(writer, MessageTable.yyd(9009), parameters.DP);
            WriteBase64Element(writer, MessageTable.yyd(9157), parameters.DQ);
            WriteBase64Element(writer, MessageTable.yyd(9020), parameters.InverseQ);
            WriteBase64Element(writer, MessageTable.yyd(9152), parameters.D);
        }
        writer.WriteEndElement();
    }
    /// <summary>
    /// Fills an RSAParameters value from the children of the named element, in any order, and
    /// imports it into rsa only after the end tag is read. Children are matched by name length,
    /// then by one character, then by full string compare; a child that falls through every branch
    /// reaches the throw below. Components that never appear stay null in the imported parameters.
    /// </summary>
    public static void ReadRsaKey(System.Security.Cryptography.RSACryptoServiceProvider rsa, System.Xml.XmlReader reader, string elementName)
    {
        System.Security.Cryptography.RSAParameters parameters = default;
        reader.ReadStartElement(elementName);
        // IsStartElement skips whitespace and ends the loop at the wrapper's closing tag.
        while (reader.IsStartElement())
        {
            string name = reader.Name;
            if (name != null)
            {
                int length = name.Length;
                // A one-character name needs no full string compare; its first character alone
                // picks the component.
                if (length == 1)
                {
                    char first = name[0];
                    if (first == ConstantDecoder.yyj(15))
                    {
                        parameters.D = ReadBase64Element(reader);
                        // continue skips the throw below; ReadBase64Element has already advanced
                        // the reader.
                        continue;
                    }
                    if (first == ConstantDecoder.yyj(13))
                    {
                        parameters.P = ReadBase64Element(reader);
                        continue;
                    }
                    if (first == ConstantDecoder.yyj(28))
                    {
                        parameters.Q = ReadBase64Element(reader);
                        continue;
                    }
                }
                else if (length == ConstantDecoder.yyj(18))
                {
                    char second = name[1];
                    if (second == ConstantDecoder.yyj(13))
                    {
                        if (name == MessageTable.yyd(9188))
                        {
                            parameters.DP = ReadBase64Element(reader);
                            continue;
                        }
                    }
                    else if (second == ConstantDecoder.yyj(28))
                    {
                        if (name == MessageTable.yyd(9187))
                        {
                            parameters.DQ = ReadBase64Element(reader);
                            continue;
                        }
                    }
                }
                else if (length == ConstantDecoder.yyj(7))
                {
                    if (name == MessageTable.yyd(9166))
                    {
                        parameters.Modulus = ReadBase64Element(reader);
                        continue;
                    }
                }
                else if (length == ConstantDecoder.yyj(16))
                {
                    char first = name[0];
                    if (first == ConstantDecoder.yyj(26))
                    {
                        if (name == MessageTable.yyd(9174))
                        {
                            parameters.Exponent = ReadBase64Element(reader);
                            continue;
                        }
                    }
                    else if (first == ConstantDecoder.yyj(27))
                    {
                        if (name == MessageTable.yyd(9183))
                        {
                            parameters.InverseQ = ReadBase64Element(reader);
                            continue;
                        }
                    }
                }
            }
            // Reached for an unknown or null child name; the message is a format string receiving
            // the element name.
            string message = MessageTable.yyd(9198);
            throw new System.InvalidOperationException(string.Format(message, (object)reader.Name));
        }
        reader.ReadEndElement();
        rsa.ImportParameters(parameters);
    }
    /// <summary>
    /// Formats each byte with the format string from MessageTable and inserts a separator before
    /// every byte whose index is a positive multiple of a constant group size, so no separator
    /// leads or trails. An empty array gives an empty string.
    /// </summary>
    public static string ToHexString(byte[] data)
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        for (int index = 0; index < data.Length; index++)
        {
            if (index > 0 && index % ConstantDecoder.yyj(18) == 0)
            {
                builder.Append(MessageTable.yyd(9090));
            }
            builder.Append(data[index].ToString(MessageTable.yyd(9088), (System.IFormatProvider)System.Globalization.CultureInfo.InvariantCulture));
        }
        return builder.ToString();
    }
    public static byte[] FromHexString(string text)
    {
        // Separators are stripped first; a null text or a length that is not a multiple of the
        // pair width throws FormatException.
        string hex = RemoveChars(text, MessageTable.yyd(9103));
        if (hex == null || hex.Length % ConstantDecoder.yyj(18) != 0)
        {
            throw new System.FormatException(MessageTable.yyd(9097));
        }
        byte[] bytes = new byte[GetLength(hex.Length / ConstantDecoder.yyj(18))];
        int charIndex = 0;
        // charIndex drives the loop and advances by the pair width each pass while byteIndex
        // advances by one, so both finish together.
        for (int byteIndex = 0; charIndex < hex.Length; byteIndex++)
        {
            string pair = hex.Substring(charIndex, ConstantDecoder.yyj(18));
            // Each slice is parsed with a constant number style and invariant culture; a slice
            // with characters outside that style throws FormatException.
            bytes[byteIndex] = byte.Parse(pair, (System.Globalization.NumberStyles)ConstantDecoder.yyj(29), (System.IFormatProvider)System.Globalization.CultureInfo.InvariantCulture);
            charIndex += ConstantDecoder.yyj(18);
        }
        return bytes;
    }
    /// <summary>
    /// Walks the input with a bit cursor in bits and emits one character per step by indexing the
    /// MessageTable alphabet with value. In the first case the value spans the current and next
    /// byte, so bits from both are combined and index advances. In the second it ends exactly at
    /// the byte boundary, so index advances. In the third it lies inside the current byte, so index
    /// stays and only the cursor moves. At the last byte the spanning case uses only the bits that
    /// remain.
    /// </summary>
    public static string ToBase32String(byte[] data)
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        int bits = ConstantDecoder.yyj(30);
        int index = 0;
        while (index < data.Length)
        {
            byte value;
            if (bits > ConstantDecoder.yyj(16))
            {
                value = (byte)(data[index++] >> (bits - ConstantDecoder.yyj(30) & ConstantDecoder.yyj(31)));
                if (index != data.Length)
                {
                    value = (byte)((byte)(data[index] << (ConstantDecoder.yyj(32) - bits & ConstantDecoder.yyj(31))) >> ConstantDecoder.yyj(20) | value);
                }
                bits -= ConstantDecoder.yyj(20);
            }
            else if (bits == ConstantDecoder.yyj(16))
            {
                value = (byte)(data[index++] >> ConstantDecoder.yyj(20));
                bits -= ConstantDecoder.yyj(20);
            }
            else
            {
                value = (byte)((byte)(data[index] << (ConstantDecoder.yyj(16) - bits & ConstantDecoder.yyj(31))) >> ConstantDecoder.yyj(20));
                bits += ConstantDecoder.yyj(30);
            }
            builder.Append(MessageTable.yyd(9132)[(int)value]);
            // position counts characters already in the builder, earlier separators included, plus
            // one, so a separator is appended at a fixed period of that count.
            int position = builder.Length + 1;
            if (position > 0 && position % ConstantDecoder.yyj(30) == 0)
            {
                builder.Append((char)ConstantDecoder.yyj(33));
            }
        }
        // A separator appended after the final character would trail the text, so it is removed.
        if (builder.Length > 0 && builder[builder.Length - 1] == ConstantDecoder.yyj(33))
        {
            builder.Remove(builder.Length - 1, 1);
        }
        return builder.ToString();
    }
    /// <summary>
    /// Strips separators, upper-cases the text, and maps each character to its position in the
    /// MessageTable alphabet. Output length comes from the character count by a fixed ratio,
    /// rounded down. Text shorter than a constant threshold is decoded from its first two
    /// characters into one byte; both paths read text[1], so at least two characters are required.
    /// </summary>
    public static byte[] FromBase32String(string text)
    {
        text = RemoveChars(text, MessageTable.yyd(8781));
        text = text.ToUpper();
        int length = text.Length * ConstantDecoder.yyj(30) / ConstantDecoder.yyj(16);
        byte[] bytes = new byte[length];
        if (text.Length < ConstantDecoder.yyj(20))
        {
            bytes[0] = (byte)(MessageTable.yyd(8791).IndexOf(text[0]) | MessageTable.yyd(8791).IndexOf(text[1]) << ConstantDecoder.yyj(30));
            return bytes;
        }
        // buffer collects decoded bits low-first and bitCount tracks how many it holds. Each pass
        // emits the low byte, drops it, and refills from the next characters until enough bits are
        // held or the text runs out.
        int buffer = MessageTable.yyd(8791).IndexOf(text[0]) | MessageTable.yyd(8791).IndexOf(text[1]) << ConstantDecoder.yyj(30);
        int charIndex = ConstantDecoder.yyj(18);
        int bitCount = ConstantDecoder.yyj(23);
        for (int byteIndex = 0; byteIndex < bytes.Length; byteIndex++)
        {
            bytes[byteIndex] = (byte)buffer;
            buffer = buffer >> ConstantDecoder.yyj(16);
            bitCount -= ConstantDecoder.yyj(16);
            for (; bitCount < ConstantDecoder.yyj(16) && charIndex < text.Length; bitCount += ConstantDecoder.yyj(30))
            {
                buffer = buffer | MessageTable.yyd(8791).IndexOf(text[charIndex++]) << (bitCount & ConstantDecoder.yyj(31));
            }
        }
        return bytes;
    }
    /// <summary>
    /// Format value 1 selects the alphabet encoding and any other value the hex form. Decode uses
    /// the same test, so text must be decoded with the format it was encoded with.
    /// </summary>
    public static string Encode(byte[] data, EncodingFormat format)
    {
        if ((int)format == 1)
        {
            return ToBase32String(data);
        }
        return ToHexString(data);
    }
    public static byte[] Decode(string text, EncodingFormat format)
    {
        if ((int)format == 1)
        {
            return FromBase32String(text);
        }
        return FromHexString(text);
    }
    /// <summary>
    /// Tries a provider with a constant key size in the default key store first, discarding any
    /// exception. If that fails or SkipDefaultRsaProvider is set, it retries with the machine key
    /// store, but only on Windows; other platforms get InvalidOperationException. An exception from
    /// the fallback constructor propagates.
    /// </summary>
    public static System.Security.Cryptography.RSACryptoServiceProvider CreateRsaProvider()
    {
        System.Security.Cryptography.RSACryptoServiceProvider rsa = null;
        if (!SkipDefaultRsaProvider)
        {
            try
            {
                rsa = new System.Security.Cryptography.RSACryptoServiceProvider(ConstantDecoder.yyj(34));
            }
            catch
            {
            }
        }
        if (rsa == null)
        {
            if (!System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows))
            {
                throw new System.InvalidOperationException(MessageTable.yyd(8820));
            }
            System.Security.Cryptography.CspParameters parameters = new System.Security.Cryptography.CspParameters();
            parameters.Flags = System.Security.Cryptography.CspProviderFlags.UseMachineKeyStore;
            rsa = new System.Security.Cryptography.RSACryptoServiceProvider(ConstantDecoder.yyj(34), parameters);
        }
        return rsa;
    }
    /// <summary>
    /// Hashes data with SHA-1 and signs the digest; a null algorithm name makes
    /// RSACryptoServiceProvider use SHA-1 for the signature encoding. VerifyData hashes the same
    /// way, so the two must stay in step.
    /// </summary>
    public static byte[] SignData(System.Security.Cryptography.RSACryptoServiceProvider rsa, byte[] data)
    {
        System.Security.Cryptography.SHA1 sha = System.Security.Cryptography.SHA1.Create();
        byte[] hash = sha.ComputeHash(data);
        return rsa.SignHash(hash, (string)null);
    }
    /// <summary>
    /// Returns false rather than throwing when the signature does not match the recomputed digest.
    /// </summary>
    public static bool VerifyData(System.Security.Cryptography.RSACryptoServiceProvider rsa, byte[] data, byte[] signature)
    {
        System.Security.Cryptography.SHA1 sha = System.Security.Cryptography.SHA1.Create();
        byte[] hash = sha.ComputeHash(data);
        return rsa.VerifyHash(hash, (string)null, signature);
    }
    /// <summary>
    /// Encrypts the algorithm's current Key and IV separately with RSA using PKCS#1 v1.5 padding
    /// (false turns OAEP off), then packs key length, key bytes, IV length and IV bytes and
    /// base64-encodes the result. The length prefixes come from BitConverter and follow the
    /// machine's byte order; DecryptSymmetricKey reads them back in the same order.
    /// </summary>
    public static string EncryptSymmetricKey(System.Security.Cryptography.RSACryptoServiceProvider rsa, System.Security.Cryptography.SymmetricAlgorithm algorithm)
    {
        System.IO.MemoryStream stream = new System.IO.MemoryStream();
        byte[] encryptedKey = rsa.Encrypt(algorithm.Key, false);
        int keyLength = encryptedKey.Length;
        stream.Write(System.BitConverter.GetBytes(keyLength), 0, ConstantDecoder.yyj(19));
        stream.Write(encryptedKey, 0, encryptedKey.Length);
        byte[] encryptedIv = rsa.Encrypt(algorithm.IV, false);
        int ivLength = encryptedIv.Length;
        stream.Write(System.BitConverter.GetBytes(ivLength), 0, ConstantDecoder.yyj(19));
        stream.Write(encryptedIv, 0, encryptedIv.Length);
        stream.Flush();
        return System.Convert.ToBase64String(stream.ToArray());
    }
    /// <summary>
    /// Reverses EncryptSymmetricKey: reads a length prefix, reads that many bytes and decrypts them
    /// into Key, then repeats for IV with the same prefix buffer. The RSA key pair that produced
    /// the blob must be used.
    /// </summary>
    public static void DecryptSymmetricKey(System.Security.Cryptography.RSACryptoServiceProvider rsa, System.Security.Cryptography.SymmetricAlgorithm algorithm, string encoded)
    {
        byte[] data = System.Convert.FromBase64String(encoded);
        System.IO.MemoryStream stream = new System.IO.MemoryStream(data);
        byte[] lengthBytes = new byte[ConstantDecoder.yyj(19)];
        stream.Read(lengthBytes, 0, ConstantDecoder.yyj(19));
        int keyLength = System.BitConverter.ToInt32(lengthBytes, 0);
        byte[] encryptedKey = new byte[keyLength];
        stream.Read(encryptedKey, 0, keyLength);
        algorithm.Key = rsa.Decrypt(encryptedKey, false);
        stream.Read(lengthBytes, 0, ConstantDecoder.yyj(19));
        int ivLength = System.BitConverter.ToInt32(lengthBytes, 0);
        byte[] encryptedIv = new byte[ivLength];
        stream.Read(encryptedIv, 0, encryptedIv.Length);
        algorithm.IV = rsa.Decrypt(encryptedIv, false);
    }
    /// <summary>
    /// Writes each entry as an element named by its key's ToString, holding its value's ToString,
    /// under one root element, and streams the UTF-8 XML through the encryptor. Keys must form
    /// valid XML names and values must not be null. Hashtable order is not fixed, so equal tables
    /// can produce different ciphertext.
    /// </summary>
    public static byte[] EncryptValues(System.Security.Cryptography.SymmetricAlgorithm algorithm, System.Collections.Hashtable values)
    {
        System.IO.MemoryStream stream = new System.IO.MemoryStream();
        System.Security.Cryptography.CryptoStream cryptoStream = new System.Security.Cryptography.CryptoStream((System.IO.Stream)stream, algorithm.CreateEncryptor(), System.Security.Cryptography.CryptoStreamMode.Write);
        System.Xml.XmlTextWriter writer = new System.Xml.XmlTextWriter((System.IO.Stream)cryptoStream, System.Text.Encoding.UTF8);
        writer.WriteStartElement(MessageTable.yyd(8728));
        foreach (System.Collections.DictionaryEntry entry in values)
        {
            writer.WriteElementString(entry.Key.ToString(), entry.Value.ToString());
        }
        writer.WriteEndElement();
        // Closing the writer and the crypto stream flushes the final padded block into stream;
        // ToArray still returns the bytes after the memory stream is closed.
        writer.Close();
        cryptoStream.Close();
        stream.Flush();
        return stream.ToArray();
    }
    /// <summary>
    /// Decrypts data and reads the XML back into a Hashtable mapping element names to their text,
    /// requiring the root name from MessageTable. A repeated element name keeps its last value
    /// because the indexer overwrites.
    /// </summary>
    public static System.Collections.Hashtable DecryptValues(System.Security.Cryptography.SymmetricAlgorithm algorithm, byte[] data)
    {
        System.Collections.Hashtable values = new System.Collections.Hashtable();
        using (System.IO.MemoryStream stream = new System.IO.MemoryStream(data))
        using (System.Security.Cryptography.CryptoStream cryptoStream = new System.Security.Cryptography.CryptoStream((System.IO.Stream)stream, algorithm.CreateDecryptor(), System.Security.Cryptography.CryptoStreamMode.Read))
        using (System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader((System.IO.Stream)cryptoStream, System.Xml.XmlNodeType.Element, (System.Xml.XmlParserContext)null))
        {
            // With no resolver the parser fetches no external resources such as DTDs.
            reader.XmlResolver = null;
            reader.ReadStartElement(MessageTable.yyd(8739));
            while (reader.IsStartElement())
            {
                values[(object)reader.Name] = (object)reader.ReadElementString();
            }
            reader.ReadEndElement();
        }
        return values;
    }
    /// <summary>
    /// Creates a fresh encryptor from the current Key and IV on each call and transforms the UTF-8
    /// bytes in one final block, padding included. DecryptString needs the same Key, IV, mode and
    /// padding.
    /// </summary>
    public static byte[] EncryptString(System.Security.Cryptography.SymmetricAlgorithm algorithm, string text)
    {
        byte[] data = System.Text.Encoding.UTF8.GetBytes(text);
        return algorithm.CreateEncryptor().TransformFinalBlock(data, 0, data.Length);
    }
    public static string DecryptString(System.Security.Cryptography.SymmetricAlgorithm algorithm, byte[] data)
    {
        byte[] decrypted = algorithm.CreateDecryptor().TransformFinalBlock(data, 0, data.Length);
        return System.Text.Encoding.UTF8.GetString(decrypted);
    }
    /// <summary>
    /// Looks for a manifest resource named from the assembly name plus one suffix, then a second
    /// one, and returns null if neither exists. The resource is read with BinaryFormatter and must
    /// be an object array whose second element is a Hashtable. It returns the value of the first
    /// entry whose trimmed string key starts with the type's full name, or null if none matches.
    /// </summary>
    [System.ObsoleteAttribute("BinaryFormatter is obsolete on .net 5")]
    internal static string GetResourceLicenseKey(System.Reflection.Assembly assembly, System.Type type)
    {
        string result = null;
        string assemblyName = assembly.GetName().Name;
        string resourceName = assemblyName + MessageTable.yyd(8746);
        System.IO.Stream stream = assembly.GetManifestResourceStream(resourceName);
        if (stream == null)
        {
            resourceName = assemblyName + MessageTable.yyd(8764);
            stream = assembly.GetManifestResourceStream(resourceName);
        }
        if (stream == null)
        {
            return result;
        }
        System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        object[] content = formatter.Deserialize(stream) as object[];
        if (content != null)
        {
            System.Collections.Hashtable licenses = content[1] as System.Collections.Hashtable;
            if (licenses != null)
            {
                foreach (System.Collections.DictionaryEntry entry in licenses)
                {
                    string key = entry.Key as string;
                    if (key != null)
                    {
                        key = key.Trim();
                        // IndexOf equal to 0 means the key begins with the full name, so a key
                        // with further text after the name also matches; string.IndexOf(string)
                        // compares using the current culture.
                        if (key.IndexOf(type.FullName) == 0)
                        {
                            result = entry.Value as string;
                            break;
                        }
                    }
                }
            }
        }
        stream.Close();
        return result;
    }
    /// <summary>
    /// Deletes path if it exists. With SwallowFileErrors set, any failure is traced with its
    /// message and path and the call returns normally; otherwise the exception is rethrown with its
    /// stack intact.
    /// </summary>
    internal static void DeleteFile(string path)
    {
        try
        {
            if (System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
            }
        }
        catch (System.Exception exception)
        {
            if (!SwallowFileErrors)
            {
                throw;
            }
            string message = string.Format(LogMessages.xbf, (object)exception.Message, (object)path);
            WriteTrace(LogMessages.xbg, message);
        }
    }
    /// <summary>
    /// Joins category and message with a separator and writes them through Trace only when the
    /// process is not user-interactive, such as a service; an interactive session writes nothing.
    /// </summary>
    internal static void WriteTrace(string category, string message)
    {
        if (!System.Environment.UserInteractive)
        {
            System.Diagnostics.Trace.WriteLine(category + MessageTable.yyd(8910) + message);
        }
    }
    /// <summary>
    /// Prefers the path that the design-time type resolution service reports for the type's
    /// assembly. If context, type, service or path is missing, it falls back to the application
    /// base directory when type is null, or to the directory of the assembly's Location.
    /// Path.GetDirectoryName returns null for null input, which sends a missing resolver path to
    /// the fallback.
    /// </summary>
    internal static string GetAssemblyDirectory(System.ComponentModel.LicenseContext context, System.Type type)
    {
        string directory = null;
        if (context != null && type != (System.Type)null)
        {
            System.ComponentModel.Design.ITypeResolutionService resolver = (System.ComponentModel.Design.ITypeResolutionService)context.GetService(typeof(System.ComponentModel.Design.ITypeResolutionService));
            if (resolver != null)
            {
                directory = resolver.GetPathOfAssembly(type.Assembly.GetName());
                directory = System.IO.Path.GetDirectoryName(directory);
            }
        }
        if (directory == null)
        {
            if (type == (System.Type)null)
            {
                directory = System.AppDomain.CurrentDomain.BaseDirectory;
            }
            else
            {
                directory = System.IO.Path.GetDirectoryName(type.Assembly.Location);
            }
        }
        return directory;
    }
    /// <summary>
    /// Returns its argument unchanged; FromHexString sizes its output array through it.
    /// </summary>
    internal static int GetLength(int length)
    {
        return length;
    }
    /// <summary>
    /// The same reference, including both null, counts as equal and a single null does not;
    /// otherwise lengths and then each byte are compared, stopping at the first difference.
    /// </summary>
    internal static bool BytesEqual(byte[] first, byte[] second)
    {
        if (first == second)
        {
            return true;
        }
        if (first == null || second == null)
        {
            return false;
        }
        if (first.Length != second.Length)
        {
            return false;
        }
        for (int index = 0; index < first.Length; index++)
        {
            if (first[index] != second[index])
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Folds each byte into a running value from a constant seed, then reduces it modulo a constant
    /// before narrowing to ushort. Since + binds tighter than ^, each step is ((hash &lt;&lt; k) +
    /// hash) ^ byte, and overflow wraps in the default unchecked context.
    /// </summary>
    internal static ushort ComputeChecksum(byte[] data)
    {
        int hash = ConstantDecoder.yyj(35);
        for (int index = 0; index < data.Length; index++)
        {
            int value = data[index];
            hash = (hash << ConstantDecoder.yyj(30)) + hash ^ value;
        }
        hash %= ConstantDecoder.yyj(10);
        return (ushort)hash;
    }
    /// <summary>
    /// Same fold as ComputeChecksum, but over UTF-16 code units and without the final reduction,
    /// which HashString applies.
    /// </summary>
    private static int ComputeHash(string text)
    {
        int hash = ConstantDecoder.yyj(35);
        for (int index = 0; index < text.Length; index++)
        {
            int value = text[index];
            hash = (hash << ConstantDecoder.yyj(30)) + hash ^ value;
        }
        return hash;
    }
    /// <summary>
    /// Sets the defaults: file errors are swallowed and the default RSA provider is tried first.
    /// </summary>
    static CryptoUtilities()
    {
        swallowFileErrors = true;
        skipDefaultRsaProvider = false;
    }
}
