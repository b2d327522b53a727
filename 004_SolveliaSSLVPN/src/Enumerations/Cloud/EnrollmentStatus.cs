/*
 * Two enrollment states, with ENROLLED as the zero default.
 */
namespace Solvelia.SSLVPN.Enumerations.Cloud;

public enum EnrollmentStatus
{
    ENROLLED,
    UNENROLLED
}
