/*
 * Contract for turning a plain password into a stored hash string.
 */
namespace Oblatix.ManicTime.Shared.Authentication;

public interface IPasswordHasher
{
    string HashPassword(string password);
}
