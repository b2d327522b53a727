/*
 * Carries a type code and an optional payload. It writes them as a 4-byte type, a 4-byte length
 * and then the bytes, and zeroes the payload once it is written or disposed.
 */
using Solvelia.SSLVPN.DataTransfere.Enumerations;
using System;
using System.IO;

namespace Solvelia.SSLVPN.DataTransfere.Communication.Commands;

public class DataTranfereCommand
{
    public DataTypes DataTypes { get; set; }
    public byte[]? Data { get; set; }

    private void Disposing()
    {
        if (Data != null)
        {
            for (int i = 0; i < Data.Length; i++)
            {
                Data[i] = 0;
            }

            Array.Clear(Data, 0, Data.Length);
        }
    }

    public void Dispose()
    {
        Disposing();
    }

    /// <summary>
    /// Three payload bytes produce 11 bytes, and null Data produces 8 bytes with length 0. Because
    /// Data is zeroed afterwards, a second call writes zeros.
    /// </summary>
    public void Serialize(BinaryWriter writer)
    {
        writer.Write((int)DataTypes);

        if (Data != null)
        {
            writer.Write(Data.Length);
            writer.Write(Data);
        }
        else
        {
            writer.Write(0); // length
        }

        Disposing();
    }

    public static DataTranfereCommand Deserialize(BinaryReader reader)
    {
        DataTranfereCommand? command = new()
        {
            DataTypes = (DataTypes)reader.ReadInt32()
        };

        int dataLength = reader.ReadInt32();

        // A zero or negative length leaves Data null.
        if (dataLength > 0)
        {
            command.Data = reader.ReadBytes(dataLength);
        }

        return command;
    }
}
