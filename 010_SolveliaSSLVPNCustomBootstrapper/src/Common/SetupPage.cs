/*
 * Gives seven setup pages explicit numbers, INDEX 0 through ENROLLMENT 6, so casts to and from int
 * stay fixed.
 */
namespace Solvelia.SSLVPN.CustomBootstrapper.Common {
    public enum SetupPage {
        INDEX       = 0,
        LICENSE     = 1,
        PRIVACY     = 2,
        INSTALL     = 3,
        MODIFY      = 4,
        OPTIONS     = 5,
        ENROLLMENT  = 6
    }
}
