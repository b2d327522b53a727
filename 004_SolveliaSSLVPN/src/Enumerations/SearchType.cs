/*
 * Fields a search can target: System, User, Asc or Name.
 */
namespace Solvelia.SSLVPN.Enumerations;

public enum SearchType
{
    System,
    User,
    Asc,
    Name
}
