/*
 * Helpers shared by both pipe ends. They copy read bytes into a message accumulator and decode a
 * complete message into a command for a stored async handler.
 */
using Solvelia.SSLVPN.DataTransfere.Communication.Commands;
using Solvelia.SSLVPN.DataTransfere.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Solvelia.SSLVPN.DataTransfere.Communication;

internal abstract class PipeBase
{
    private Func<DataTranfereCommand, ValueTask>? _asyncDataReceiveCallback;

    /// <summary>
    /// Copies only the first bytesRead bytes, since later positions hold nothing from this read,
    /// then hands the buffer to DataWiper by ref.
    /// </summary>
    protected static void AppendBytesToList(ref List<byte> dataList, ref byte[] buffer, int bytesRead)
    {
        for (int i = 0; i < bytesRead; i++)
        {
            dataList.Add(buffer[i]);
        }

        DataWiper.ClearByteArray(ref buffer);
    }

    protected void InitializeAsyncDataCallback(Func<DataTranfereCommand, ValueTask> asyncDataReceivedCallback)
    {
        _asyncDataReceiveCallback = asyncDataReceivedCallback;
    }

    /// <summary>
    /// The command is disposed, zeroing its Data, once the handler's task finishes, so the handler
    /// must copy any Data it keeps. A decoding error propagates after cleanup.
    /// </summary>
    protected async ValueTask DataReceivedCallbackAsync(byte[] receivedBytes)
    {
        if (_asyncDataReceiveCallback == null)
            throw new Exceptions.PipeInvalidOperationException(1003, "DataReceivedCallbackAsync", "Call 'InitializeAsyncDataCallback' first.");
        
        DataTranfereCommand? command = null;
        MemoryStream? memoryStream = null;

        try
        {
            memoryStream = new MemoryStream(receivedBytes);

            using BinaryReader binaryReader = new(memoryStream, Encoding.UTF8, true);

            command = DataTranfereCommand.Deserialize(binaryReader);
            await _asyncDataReceiveCallback(command);
        }
        finally
        {
            DataWiper.ClearMemoryStream(ref memoryStream, receivedBytes.Length);
            DataWiper.ClearByteArray(ref receivedBytes);

            command?.Dispose();
        }
    }
}
