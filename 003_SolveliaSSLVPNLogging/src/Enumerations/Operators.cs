/*
 * Seven operator codes, numbered 0 to 6 in declared order.
 */
namespace Solvelia.SSLVPN.Logging.Enumerations
{
    public enum Operators
    {
        eq,
        nq,
        gt,
        lt,
        ge,
        le,
        ct,
    }
}
