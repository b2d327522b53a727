/*
 * Kinds of server error. CLIENT_UNENROLLED is the only member.
 */
namespace Solvelia.SSLVPN.Cloud.Enumerations;

public enum ServerErrorType
{
    CLIENT_UNENROLLED
}
