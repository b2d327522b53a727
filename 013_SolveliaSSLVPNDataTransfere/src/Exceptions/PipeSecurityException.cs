/*
 * Exception for a client that failed verification, carrying only a numeric error code.
 */
namespace Solvelia.SSLVPN.DataTransfere.Exceptions
{
    internal class PipeSecurityException : Exception
    {
        public PipeSecurityException(int code) : base($"Client couldn't be veryfied, error code '{code}'")
        { }
    }
}
