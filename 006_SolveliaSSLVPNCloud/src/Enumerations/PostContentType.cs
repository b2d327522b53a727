/*
 * Internal enum naming three token kinds: enrollment, access and refresh.
 */
namespace Solvelia.SSLVPN.Cloud.Enumerations;

internal enum PostContentType
{
    enrollmentToken,
    accessToken,
    refreshToken
}
