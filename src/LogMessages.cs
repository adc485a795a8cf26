/// <summary>
/// Stand-in for the code's hidden log messages. Nothing here decodes them: every read throws.
/// </summary>
internal static class LogMessages
{
    public static string xbf => throw new NotSupportedException("Hidden log message is not available.");

    public static string xbg => throw new NotSupportedException("Hidden log message is not available.");
}
