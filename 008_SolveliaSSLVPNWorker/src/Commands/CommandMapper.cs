/*
 * Turns a command type into a new command object by looking it up in one of three injected factory
 * tables, for pipe, data or load commands. Each Create method first checks its own table for null
 * and then calls the matching factory. Every successful call therefore builds a fresh instance. A
 * type with no entry gives null instead of an exception.
 */
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.DataTransfere.Communication.Commands;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.Commands
{
    [SupportedOSPlatform("Windows")]
    internal class CommandMapper : ICommandMapper
    {
        /// <summary>
        /// Each table maps a command type to a delegate that builds the command; the caller
        /// supplies the tables, and any of them may be null.
        /// </summary>
        private readonly Dictionary<CommandTypes, Func<IPipeCommand>> _pipeCommandMappings;
        private readonly Dictionary<CommandTypes, Func<IDataCommand>> _dataCommandMappings;
        private readonly Dictionary<CommandTypes, Func<ILoadCommand>> _loadCommandMappings;

        public CommandMapper(Dictionary<CommandTypes, Func<IPipeCommand>> pipeCommandMappings, Dictionary<CommandTypes, Func<IDataCommand>> dataCommandMappings, Dictionary<CommandTypes, Func<ILoadCommand>> loadCommandMappings)
        {
            _pipeCommandMappings = pipeCommandMappings;
            _dataCommandMappings = dataCommandMappings;
            _loadCommandMappings = loadCommandMappings;
        }

        public IPipeCommand? CreatePipeCommand(CommandTypes commandType)
        {
            if (_pipeCommandMappings == null)
            {
                return null;
            }

            // TryGetValue avoids a KeyNotFoundException: a type missing from the pipe table
            // returns null here, even if the same type resolves through CreateDataCommand.
            return _pipeCommandMappings.TryGetValue(commandType, out var commandFactory)
                   ? commandFactory()
                   : null;
        }

        public IDataCommand? CreateDataCommand(CommandTypes commandType)
        {
            if (_dataCommandMappings == null)
            {
                return null;
            }

            return _dataCommandMappings.TryGetValue(commandType, out var commandFactory)
                   ? commandFactory()
                   : null;
        }

        public ILoadCommand? CreateLoadCommand(CommandTypes commandType)
        {
            if (_loadCommandMappings == null)
            {
                return null;
            }

            return _loadCommandMappings.TryGetValue(commandType, out var commandFactory)
                   ? commandFactory()
                   : null;
        }
    }
}
