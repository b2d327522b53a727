/*
 * Returns a new FilterService; Initialize must run before Filter.
 */
using Solvelia.SSLVPN.Logging.Filters;

namespace Solvelia.SSLVPN.Logging.Services;

public sealed class FilterServiceFactory
{
    public static IFilterService Create(FilterList filterList)
    {
        return new FilterService(filterList);
    }
}
