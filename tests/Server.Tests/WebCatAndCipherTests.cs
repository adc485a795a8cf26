/*
 * Checks that the WebCat API key provider returns the latest committed global setting, and that
 * the static AES XML cipher round-trips an element under one key but throws after the key changes.
 */
using System.Security.Cryptography;
using System.Xml.Linq;
using Oblatix.ManicTime.Server.ProductivityAndCategories.AutomaticCategoryAssignment.WebCat.ApiKeyProvider;
using Oblatix.ManicTime.Shared.AppSettings;

namespace Server.Tests;

public class WebCatAndCipherTests
{
    [Fact]
    public async Task CloudApiKey_IsReadAgainAfterASettingsCommit()
    {
        using var factory = new ServerFactory();
        var provider = factory.Get<IWebCatApiKeyProvider>();
        // Each call commits the key through a global-scope updater before disposing it, so the
        // provider reads a committed value.
        async Task SetKeyAsync(string key)
        {
            using var updater = await factory.Get<GlobalAppSettings>().GetUpdaterForGlobalScopeAsync();
            updater.Set("automaticCategoryAssignment.apiKey", key);
            await updater.CommitAsync();
        }

        await SetKeyAsync("one");
        Assert.Equal("one", await provider.GetApiKeyAsync());
        // A second commit and read proves the provider does not keep the first key.
        await SetKeyAsync("two");
        Assert.Equal("two", await provider.GetApiKeyAsync());
    }

    [Fact]
    public void AesXmlCipher_GivesTheElementBack_AndFailsWithAnotherKey()
    {
        var xml = new XElement("license", new XAttribute("name", "n"), new XElement("quantity", 5));
        // Key and IV are static cipher state, set before encrypting and kept for later calls.
        AesXmlCipher.SetKey(Enumerable.Range(0, 32).Select(i => (byte)i).ToArray());
        AesXmlCipher.SetIv(new byte[16]);
        var encrypted = AesXmlCipher.SerializeAndEncrypt(xml);
        Assert.True(XNode.DeepEquals(xml, AesXmlCipher.DecryptToElement(encrypted)));
        AesXmlCipher.SetKey(new byte[32]);
        // ThrowsAny also accepts subclasses of CryptographicException.
        Assert.ThrowsAny<CryptographicException>(() => AesXmlCipher.DecryptToElement(encrypted));
    }
}
