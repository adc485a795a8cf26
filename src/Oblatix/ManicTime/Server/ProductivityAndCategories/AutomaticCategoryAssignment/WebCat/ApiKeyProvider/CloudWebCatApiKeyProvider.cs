/*
 * Supplies the WebCat API key from global app settings and reads it again only after the settings
 * have changed. The settings subscription sets a flag, and the next GetApiKeyAsync call re-reads
 * the key. Both run under one lock, so a change is never lost between the read and the flag reset.
 */
using Oblatix.ManicTime.Shared.AppSettings;
using Microsoft.Extensions.Logging;

namespace Oblatix.ManicTime.Server.ProductivityAndCategories.AutomaticCategoryAssignment.WebCat.ApiKeyProvider;

public class CloudWebCatApiKeyProvider : IWebCatApiKeyProvider, IDisposable
{
	private readonly GlobalAppSettings _appSettings;
	private readonly ILogger<CloudWebCatApiKeyProvider> _logger;
	private readonly IDisposable _appSettingsSubscription;
	private string? _apiKey;
	private readonly object _syncRoot = new();
	/// <summary>
	/// This starts true, so the first call always reads the settings.
	/// </summary>
	private bool _refreshApiKey = true;

	public CloudWebCatApiKeyProvider(GlobalAppSettings appSettings, ILogger<CloudWebCatApiKeyProvider> logger)
	{
		_appSettings = appSettings;
		_logger = logger;
		_appSettingsSubscription = _appSettings.Subscribe(OnAppSettingsChanged);
	}

	public Task<string?> GetApiKeyAsync()
	{
		lock (_syncRoot)
		{
			if (_refreshApiKey)
			{
				string? previousApiKey = _apiKey;

				_apiKey = _appSettings.GetSnapshot().Get<string>("automaticCategoryAssignment.apiKey");

				// Logging happens only on an actual change. For example, moving from null to a
				// value logs "has been set", and moving to an empty string logs "is not set".
				if (_apiKey != previousApiKey)
				{
					_logger.LogInformation(string.IsNullOrEmpty(_apiKey) ? "WebCat API key is not set" : "WebCat API key has been set");
				}

				_refreshApiKey = false;
			}

			return Task.FromResult(_apiKey);
		}
	}

	public void Dispose()
	{
		_appSettingsSubscription.Dispose();
	}

	void OnAppSettingsChanged(IGlobalAppSettingsSnapshot a)
	{
		lock (_syncRoot)
		{
			// This only marks the key as stale. The read waits until the next request.
			_refreshApiKey = true;
		}
	}
}
