namespace Oblatix.ManicTime.Server.Security;

/// <summary>
/// The operations that the caller may do. NotSet allows nothing.
/// </summary>
public class AuthorizationToken(IEnumerable<Operation> operations)
{
    public static readonly AuthorizationToken NotSet = new([]);

    private readonly HashSet<Operation> _operations = [..operations];

    public bool IsAuthorized(Operation operation) => _operations.Contains(operation);

    /// <summary>
    /// Throws UnauthorizedAccessException, which the caller gets as 403.
    /// </summary>
    public void AssertAuthorized(Operation operation)
    {
        if (!IsAuthorized(operation))
            throw new UnauthorizedAccessException("Operation " + operation + " is not allowed.");
    }
}
