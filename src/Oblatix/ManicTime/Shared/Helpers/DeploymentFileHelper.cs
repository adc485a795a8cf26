using Oblatix.ManicTime.Shared.AppSettings;

namespace Oblatix.ManicTime.Shared.Helpers;

public static class DeploymentFileHelper
{
    public const string Comment = "Tracker settings. Values in this file replace the tracker's own; _override says whether the user may change them.";

    /// <summary>
    /// Sets or clears the comment; a null file is left alone.
    /// </summary>
    public static void SetComment(DeploymentFileDto? file, bool set)
    {
        if (file != null)
            file._comment = set ? Comment : null;
    }
}
