/*
 * Job result codes whose integer values equal HTTP status codes 200 and 500.
 */
using System.Net;

namespace Solvelia.SSLVPN.Cloud.Enumerations;

public enum JobErrorCodes
{
    OK = (int)HttpStatusCode.OK,
    FAILED = (int)HttpStatusCode.InternalServerError
}
