using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.DataTransfere.Communication;
using Solvelia.SSLVPN.DataTransfere.Communication.Commands;
using Solvelia.SSLVPN.DataTransfere.Enumerations;
using Solvelia.SSLVPN.DataTransfere.Utilities;
using Solvelia.SSLVPN.Utilities;

namespace Solvelia.SSLVPN.Worker.Commands.Loading
{
    /// <summary>
    /// The answer of a load command: the pipe command as JSON on the protection pipe, for which the
    /// client waits; the serialized buffer is wiped once it is sent.
    /// </summary>
    internal abstract class LoadCommandBase
    {
        protected static void SendAnswer(IProtectionServerPipe protectionServerPipe, PipeCommand answer)
        {
            var dataTransfere = new DataTranfereCommand()
            {
                DataTypes = DataTypes.JsonData
            };

            byte[]? data = null;
            try
            {
                data = SendHandler.Handle(answer);
                dataTransfere.Data = data;
                protectionServerPipe?.Send(dataTransfere);
            }
            finally
            {
                DataWiper.ClearNullableByteArray(ref data);
            }
        }
    }
}
