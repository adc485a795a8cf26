namespace Oblatix.ManicTime.Server;

/// <summary>
/// An operation that its input does not allow; the caller gets 400.
/// </summary>
public class OperationValidationException(string message) : Exception(message);
