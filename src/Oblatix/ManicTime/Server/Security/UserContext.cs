using Oblatix.ManicTime.Shared.AppSettings;
using Oblatix.ManicTime.Shared.Users;

namespace Oblatix.ManicTime.Server.Security;

/// <summary>
/// The user that the current work is done for, with its token and settings scope.
/// </summary>
public record UserContext(ServerUser User, AuthorizationToken Token, SettingsScope Scope);
