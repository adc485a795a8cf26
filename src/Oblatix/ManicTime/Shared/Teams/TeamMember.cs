namespace Oblatix.ManicTime.Shared.Teams;

/// <summary>
/// A null EnvironmentId makes a membership that holds in every environment.
/// </summary>
public record TeamMember(int UserId, int? EnvironmentId);
