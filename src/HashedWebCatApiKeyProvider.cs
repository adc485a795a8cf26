/*
 * Picks the WebCat API key from the license. It returns nothing when there is no license or a
 * trial is active. It returns the DocumentVersionStamp value when the license type's Scope is its
 * default. Otherwise it returns the Base64 MD5 hash of LicenseType.Second.
 */
using System.Security.Cryptography;
using Oblatix.ManicTime.Server.ProductivityAndCategories.AutomaticCategoryAssignment.WebCat.ApiKeyProvider;

class HashedWebCatApiKeyProvider(IServiceProvider serviceProvider) : IWebCatApiKeyProvider
{
	readonly LicenseReader _licenseReader = serviceProvider.GetRequiredService<LicenseReader>();
	readonly DocumentVersionStamp _documentVersionStamp = serviceProvider.GetRequiredService<DocumentVersionStamp>();
	readonly HashAlgorithm _hashAlgorithm = MD5.Create();

	public async Task<string?> GetApiKeyAsync()
	{
		var licenseRecord = _licenseReader.ReadLicense();

		if (licenseRecord == null || licenseRecord.TrialLicenseData.IsActive)
		{
			return null;
		}
		else if (licenseRecord.LicenseType.Scope == default)
		{
			return await _documentVersionStamp.ComputeStampAsync();
		}
		else
		{
			// The 16-byte MD5 digest always encodes to 24 Base64 characters.
			return Convert.ToBase64String(_hashAlgorithm.ComputeHash(System.Text.Encoding.UTF8.GetBytes(licenseRecord.LicenseType.Second)));
		}
	}
}
