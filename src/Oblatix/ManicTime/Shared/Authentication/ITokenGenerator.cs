/*
 * Contract for producing a new token string; the result may be null.
 */
namespace Oblatix.ManicTime.Shared.Authentication;

public interface ITokenGenerator
{
    string? Generate();
}
