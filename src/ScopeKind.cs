/// <summary>
/// The default, All, marks a trial (ScopedName.Empty).
/// </summary>
internal enum ScopeKind
{
    All = 0,
    Specific,
}
