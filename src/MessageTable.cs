/// <summary>
/// Stand-in for the table that hides the code's own strings. Nothing here decodes them: every call
/// throws, so the callers that need a hidden string do not work in this build.
/// </summary>
internal static class MessageTable
{
    public static string yyd(int id) => throw new NotSupportedException("Hidden string " + id + " is not available.");

    public static string GetString(int id) => yyd(id);

    public static string Get(int id) => yyd(id);
}
