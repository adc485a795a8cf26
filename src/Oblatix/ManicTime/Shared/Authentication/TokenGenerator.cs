/*
 * Tokens come from the cryptographic random generator; 32 bytes encode to 43 unpadded Base64url
 * characters.
 */
using System.Security.Cryptography;
using Microsoft.AspNetCore.WebUtilities;

namespace Oblatix.ManicTime.Shared.Authentication;

/// <summary>
/// 32 random bytes, URL-safe Base64.
/// </summary>
public class TokenGenerator : ITokenGenerator
{
    public string? Generate() => WebEncoders.Base64UrlEncode(RandomNumberGenerator.GetBytes(32));
}
