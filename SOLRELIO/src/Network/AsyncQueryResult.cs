using SOLRELIO.Common;

namespace SOLRELIO.Network
{
    /// <summary>
    /// The pending result of a channel query. Its response is Bad with no data until the reply
    /// arrives; IsCompleted turns true then.
    /// </summary>
    public class AsyncQueryResult
    {
        private volatile bool _IsCompleted;

        public AsyncQueryResult()
        {
            Response = new ChannelResponse { StatusCode = StatusCode.Bad };
        }

        public ChannelResponse Response { get; private set; }

        public bool IsCompleted
        {
            get { return _IsCompleted; }
            set { _IsCompleted = value; }
        }
    }

    /// <summary>The reply to a channel query: its bytes and status.</summary>
    public class ChannelResponse
    {
        public byte[] Data { get; set; }

        public StatusCode StatusCode { get; set; }
    }
}
