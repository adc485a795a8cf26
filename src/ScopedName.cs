/// <summary>
/// Holds either the All scope or a pair of trimmed names, and converts it to and from text through
/// strings looked up in MessageTable.
/// </summary>
internal record ScopedName(ScopeKind Scope, string? First, string? Second)
{
    public string? First { get; } = First?.Trim();

    public string? Second { get; } = Second?.Trim();

    public static ScopedName Create(string first, string second) => new(ScopeKind.Specific, first, second);

    public string Format()
    {
        if (Scope == ScopeKind.All)
            return MessageTable.Get(10291);
        if (Scope == ScopeKind.Specific && !string.IsNullOrEmpty(First) && !string.IsNullOrEmpty(Second))
            return First + MessageTable.Get(10301) + Second;
        // Reached when the scope is Specific but either name is null or empty.
        return string.Empty;
    }

    public static ScopedName? Parse(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
            return null;
        if (value == MessageTable.Get(10299))
            return new ScopedName(ScopeKind.All, null, null);
        var parts = value.Split(MessageTable.Get(10437), StringSplitOptions.None);
        return new ScopedName(ScopeKind.Specific, parts[0], parts[1]);
    }

    /// <summary>
    /// Despite its name, Empty has the All scope, so Format on it returns the All text rather than
    /// an empty string.
    /// </summary>
    public static readonly ScopedName Empty = new(ScopeKind.All, null, null);
}
