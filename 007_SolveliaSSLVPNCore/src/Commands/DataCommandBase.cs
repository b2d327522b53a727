/*
 * Base for commands that arrive as raw transfer data. Execute turns the bytes into a typed
 * DataCommand<T> through DataCommandFactory, rejects a missing data object, hands it to the
 * subclass's ExecuteAsync, and disposes both commands whatever happens.
 */
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.DataTransfere.Communication.Commands;
using System;
using System.Threading.Tasks;

namespace Solvelia.SSLVPN.Core.Commands
{
    internal abstract class DataCommandBase<T> : IDataCommand where T : IBinarySerializable, IDisposable, new()
    {
        protected abstract Task ExecuteAsync(T dataObject);

        public bool CanExecute()
        {
            return true;
        }

        public async Task Execute(DataTranfereCommand dataTransferCommand)
        {
            // Starts as null so that the finally block skips this disposal when creation throws.
            DataCommand<T> dataCommand = null;
            try
            {
                dataCommand = DataCommandFactory.CreateReceiveCommand<T>(dataTransferCommand.Data);

                ArgumentNullException.ThrowIfNull(dataCommand.DataObject, nameof(dataCommand.DataObject));

                await ExecuteAsync(dataCommand.DataObject);
            }
            finally
            {
                dataTransferCommand.Dispose();
                dataCommand?.Dispose();
            }
        }
    }
}
