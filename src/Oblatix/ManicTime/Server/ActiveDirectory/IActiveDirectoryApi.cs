namespace Oblatix.ManicTime.Server.ActiveDirectory;

public interface IActiveDirectoryApi
{
    /// <summary>
    /// The Windows account with this name, or null.
    /// </summary>
    WindowsAccount? Find(string username);
}
