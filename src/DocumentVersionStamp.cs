/*
 * Derives a cached stamp from the documents in one metadata group. It takes the date of the
 * earliest UpdatedUtcTime, turns it into a day number and joins that number's bytes with their
 * HMAC-SHA256 under a key read from MessageTable. ComputeStampAsync queries the database only on
 * its first call per instance, and later calls return the stored result, even when it is null.
 */
using System.Security.Cryptography;
using System.Text;
using Oblatix.ManicTime.Shared.DocumentDb;

class DocumentVersionStamp
{
	private readonly DocumentDatabase _documentDatabase;

	private string? _webCatQuotaAndLicense;
	private bool _documentCheckRequired = true;
	private string _signingKey = "";

	public DocumentVersionStamp(DocumentDatabase documentDatabase)
	{
		_documentDatabase = documentDatabase;
		CreateSigningKey();
	}

	void CreateSigningKey()
	{
		_signingKey = MessageTable.GetString(10647);
	}

	public async Task<string?> ComputeStampAsync()
	{
		if (_documentCheckRequired)
		{
			var document = await _documentDatabase.GetMetadataAsync(MessageTable.GetString(10747), DocumentQuery.All, CancellationToken.None)
				.ToArrayAsync()
				.ConfigureAwait(false);

			// MinBy picks the earliest UpdatedUtcTime, not the latest. An empty result yields
			// null, which leads to a null stamp.
			var lastDocument = document.MinBy(a => a.UpdatedUtcTime);

			DateOnly? documentDate = lastDocument != null ? DateOnly.FromDateTime(lastDocument.UpdatedUtcTime) : null;

			if (documentDate == null)
			{
				_webCatQuotaAndLicense = null;
			}
			else
			{
				// DayNumber counts days from 0001-01-01. GetBytes gives four bytes in machine byte
				// order, so day 1 becomes 01 00 00 00 on a little-endian machine.
				var bytes = BitConverter.GetBytes(documentDate.Value.DayNumber);
				_webCatQuotaAndLicense = Sign(bytes);
			}

			// This is cleared even when the result is null, so an empty database is not queried
			// again.
			_documentCheckRequired = false;
		}

		return _webCatQuotaAndLicense;
	}

	string Sign(byte[] data)
	{
		using var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(_signingKey));
		byte[] hash = hmac.ComputeHash(data);
		// The result is the Base64 of the raw day bytes, then a separator from MessageTable, then
		// the Base64 of the 32-byte hash, which is 44 characters.
		return Convert.ToBase64String(data) + MessageTable.GetString(10672) + Convert.ToBase64String(hash);
	}
}
