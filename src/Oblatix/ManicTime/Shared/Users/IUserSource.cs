namespace Oblatix.ManicTime.Shared.Users;

/// <summary>
/// What a user is created from.
/// </summary>
public interface IUserSource
{
}
