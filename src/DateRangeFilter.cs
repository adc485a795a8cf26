/// <summary>
/// Positional record holding an active flag, optional date, optional count and title.
/// </summary>
internal record DateRangeFilter(bool IsActive, DateOnly? EffectiveDate, int? MaxCount, string Title);
