using SOLRELIO.Common;

namespace SOLRELIO.Network
{
    /// <summary>A request to send over the communication channel.</summary>
    public class ChannelQuery
    {
        public OperationContext Context { get; set; }

        /// <summary>The request frame.</summary>
        public byte[] Data { get; set; }

        public bool IsWriteRequest { get; set; }
    }
}
