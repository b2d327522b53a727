/*
 * Turns a command type into a data or pipe command by looking up a factory delegate in one of two
 * dictionaries given at construction and invoking it. A null dictionary or an unmapped type yields
 * null rather than an exception, so callers must check the result.
 */
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.DataTransfere.Communication.Commands;

namespace Solvelia.SSLVPN.Core.Commands;
internal class CommandMapper : ICommandMapper
{
    private readonly Dictionary<CommandTypes, Func<IDataCommand>>? _dataCommandMappings;
    private readonly Dictionary<CommandTypes, Func<IPipeCommand>>? _pipeCommandMappings;

    public CommandMapper(
        Dictionary<CommandTypes, Func<IDataCommand>>? dataCommandMappings, 
        Dictionary<CommandTypes, Func<IPipeCommand>>? pipeCommandMappings)
    {
        // The dictionaries are kept by reference, so later changes by the caller affect lookups.
        _dataCommandMappings = dataCommandMappings;
        _pipeCommandMappings = pipeCommandMappings;
    }

    public IDataCommand? CreateDataCommand(CommandTypes commandType)
    {
        if (_dataCommandMappings is null)
        {
            return default;
        }

        if (_dataCommandMappings.TryGetValue(commandType, out Func<IDataCommand>? builder))
        {
            // The factory runs on every call, and whether instances are shared depends on it.
            return builder.Invoke();
        }

        return default;
    }

    public IPipeCommand? CreatePipeCommand(CommandTypes commandType)
    {
        if (_pipeCommandMappings is null)
        {
            return default;
        }

        if (_pipeCommandMappings.TryGetValue(commandType, out Func<IPipeCommand>? builder))
        {
            return builder.Invoke();
        }

        return default;
    }
}
