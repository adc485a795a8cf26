/*
 * Not-found exception with a fixed user-not-found message.
 */
using Oblatix.ManicTime.Server;

namespace Oblatix.ManicTime.Shared.Users;

public class UserNotFoundException() : NotFoundException("User not found.");
