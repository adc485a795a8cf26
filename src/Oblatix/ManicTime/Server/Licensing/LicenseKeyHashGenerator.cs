/*
 * Hashes a license key by encoding it as UTF-8, computing its MD5 digest with one shared instance,
 * and returning the digest as Base64 text.
 */
using System.Security.Cryptography;
using System.Text;

namespace Oblatix.ManicTime.Server.Licensing;
public static class LicenseKeyHashGenerator
{
    private static readonly HashAlgorithm HashAlgorithm = MD5.Create();

    public static string GenerateHash(string licenseKey) => Convert.ToBase64String(HashAlgorithm.ComputeHash(Encoding.UTF8.GetBytes(licenseKey)));
}
