/// <summary>
/// The stored licence and what its check gave. TrialLicenseData.IsActive true means expired or
/// invalid.
/// </summary>
internal record LicenseRecord(ScopedName LicenseType, DateRangeFilter TrialLicenseData);
