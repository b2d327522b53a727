/*
 * Exception whose message names the failing method, its error code in hex (5 prints as 0x5), and
 * text.
 */
namespace Solvelia.SSLVPN.DataTransfere.Exceptions
{
    public class PipeException : Exception
    {
        public PipeException(int code, string method, string message) : base($"Failed executing '{method}' with error code '0x{code:X}', message: '{message}'")
        { }
    }
}
