/*
 * Counts attempts per string key. AddOrIncrement starts a key at 1 or adds 1, and IsMaxReached
 * compares the count with the limit given at construction. Remove and Clear reset the count, and
 * unknown keys read as 0. Failures such as a null key come back as false or 0 rather than as
 * exceptions. With a limit of 3, three AddOrIncrement calls make IsMaxReached true.
 */
namespace Solvelia.SSLVPN.Worker.Utils;

internal class ReconnectList
{
    private readonly int _maxReconnectAttemps;
    private readonly Dictionary<string, int> _dict;

    public ReconnectList(int maxReconnectAttemps)
    {
        _maxReconnectAttemps = maxReconnectAttemps;
        _dict = new Dictionary<string, int>();
    }

    private bool InternalAddOrIncrement(string guid)
    {
        if (!_dict.ContainsKey(guid))
        {
            _dict.TryAdd(guid, 1);
        }
        else
        {
            _dict[guid] += 1;
        }

        return true;
    }

    private int InternalGet(string uuid)
    {
        try
        {
            return _dict.TryGetValue(uuid, out int value)
                ? value
                : 0;
        }
        catch
        {
            return 0;
        }
    }

    public bool AddOrIncrement(string guid)
    {
        try
        {
            return InternalAddOrIncrement(guid);
        }
        catch
        {
            return false;
        }
    }

    public bool Remove(string uuid)
    {
        try
        {
            return _dict.Remove(uuid);
        }
        catch
        {
            return false;
        }
    }

    public int GetValue(string guid)
    {
        return InternalGet(guid);
    }

    public bool IsMaxReached(string uuid)
    {
        int value = InternalGet(uuid);
        // With a limit of 0 or less, every key, even one never added, counts as reached.
        return value >= _maxReconnectAttemps;
    }

    public void Clear()
    {
        _dict.Clear();
    }
}
