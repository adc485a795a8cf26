/// <summary>
/// CryptoUtilities tests (int)format == 1 for Base32.
/// </summary>
internal enum EncodingFormat
{
    Hex,
    Base32,
}
