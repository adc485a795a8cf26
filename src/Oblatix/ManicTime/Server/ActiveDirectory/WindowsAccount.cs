/*
 * A Windows account, known only by its security identifier string.
 */
namespace Oblatix.ManicTime.Server.ActiveDirectory;

public record WindowsAccount(string Sid);
