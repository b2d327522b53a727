/*
 * Tallies the outcome of importing one file as the names of items that succeeded and those that
 * failed, with both counts read from the lists.
 */
using System.Collections.Generic;

namespace Solvelia.SSLVPN.Core.Aggregates;

public record ImportObject
{
    public int SuccessCount => SuccessNames.Count;

    public int FailedCount => FailedNames.Count;

    public string FilePath { get; set; }

    public List<string> SuccessNames { get; set; }

    public List<string> FailedNames { get; set; }

    public void Clear()
    {
        try
        {
            SuccessNames.Clear();
            // Setting Capacity to zero after Clear releases the backing arrays; any exception,
            // such as one from a list set to null, is swallowed.
            SuccessNames.Capacity = 0;
            FailedNames.Clear();
            FailedNames.Capacity = 0;
        }
        catch { }
    }

    public ImportObject()
    {
        FilePath = string.Empty;
        SuccessNames = new List<string>();
        FailedNames = new List<string>();
    }
}
