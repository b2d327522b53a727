/*
 * Same message shape as PipeException, except the error code is printed in decimal, e.g. '5'.
 */
namespace Solvelia.SSLVPN.DataTransfere.Exceptions
{
    public class PipeInvalidOperationException : Exception
    {
        public PipeInvalidOperationException(int code, string method, string message) : base($"Failed executing '{method}' with error code '{code}', message: '{message}'")
        { }
    }
}
