using System.Reactive.Disposables;

namespace Oblatix.ManicTime.Server.Security;

/// <summary>
/// Create makes the context current for this flow of work until the scope is disposed.
/// </summary>
public class UserContextScopeFactory
{
    private static readonly AsyncLocal<UserContext?> CurrentContext = new();

    public static UserContext? Current => CurrentContext.Value;

    public IDisposable Create(UserContext userContext)
    {
        var previous = CurrentContext.Value;
        CurrentContext.Value = userContext;
        return Disposable.Create(() => CurrentContext.Value = previous);
    }
}
