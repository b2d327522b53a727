/*
 * Row-limit choices whose numeric values are the counts themselves.
 */
namespace Solvelia.SSLVPN.Enumerations;

public enum LogMaxRowEnum
{
    THOUSAND = 1000,
    FIFTEEN = 15,
    FIFTY = 50,
    HUNDRED = 100,
    FIVEHUNDRED = 500
}
