/*
 * A role that grants its operations to the listed user ids.
 */
namespace Oblatix.ManicTime.Server.Security;

public record ServerRole(string RoleId, string Name, int[] Users, Operation[] Operations);
