/*
 * Lists the process exit codes that Program returns: zero means success, and failures use values
 * from 101 up.
 */
namespace Solvelia.SSLVPN.Prereq.Common
{
    public enum ERROR_CODE : int
    {
        SUCCESS = 0,
        WRONG_ARGUMENTS_LENGTH = 101,
        WRONG_ARGUMENT = 102,
        DOWNLOAD_FAILED = 103,
        INSTALLTION_FAILED = 104
    }
}
