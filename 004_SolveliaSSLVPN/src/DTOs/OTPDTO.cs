using Solvelia.SSLVPN.Commands;

namespace Solvelia.SSLVPN.DTOs
{
    /// <summary>
    /// A one-time password entered for a connection, sent to the service over the pipe.
    /// </summary>
    public class OTPDTO : IBinarySerializable, IDisposable
    {
        public string Id { get; set; } = string.Empty;
        public string OTPValue { get; set; } = string.Empty;

        /// <summary>
        /// True when the user closed the prompt without a code.
        /// </summary>
        public bool Cancel { get; set; }

        /// <summary>
        /// A copy that outlives the disposal of the received command.
        /// </summary>
        public OTPDTO ToOTPDTO() => new() { Id = Id, OTPValue = OTPValue, Cancel = Cancel };

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(Id);
            writer.Write(OTPValue);
            writer.Write(Cancel);
        }

        public void Deserialize(BinaryReader reader)
        {
            Id = reader.ReadString();
            OTPValue = reader.ReadString();
            Cancel = reader.ReadBoolean();
        }

        public void Dispose()
        {
            OTPValue = string.Empty;
        }
    }
}
