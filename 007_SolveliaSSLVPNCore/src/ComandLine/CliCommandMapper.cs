/*
 * Turns a parsed CliOptionType into a command object by looking up the factory delegate supplied
 * at construction and invoking it.
 */
namespace Solvelia.SSLVPN.Core.ComandLine;

public class CliCommandMapper
{
    private readonly Dictionary<CliOptionType, Func<ICliCommand>> _cliCommandMappings;

    public CliCommandMapper(Dictionary<CliOptionType, Func<ICliCommand>> cliCommandMappings)
    {
        _cliCommandMappings = cliCommandMappings;
    }

    public ICliCommand? CreateCliCommand(CliOptionType commandType)
    {
        // A null map or an unmapped type gives null instead of throwing, so callers must check the
        // result.
        if (_cliCommandMappings == null)
        {
            return default;
        }

        if (!_cliCommandMappings.TryGetValue(commandType, out Func<ICliCommand>? createCommand))
        {
            return default;
        }

        return createCommand.Invoke();
    }
}
