// Stand-in for the exception of the licence-key validator library, which cannot be had here.
namespace Infralution;

internal class SHA1EncryptionNotSupportedException : Exception
{
}
