/// <summary>
/// Stand-in for the decoder of the code's hidden numbers. Nothing here decodes them: every call
/// throws.
/// </summary>
internal static class ConstantDecoder
{
    public static int yyj(int id) => throw new NotSupportedException("Hidden constant " + id + " is not available.");
}
