using SOLRELIO.Common;
using SOLRELIO.Data;

namespace SOLRELIO.Client
{
    /// <summary>
    /// The answer to a read: the overall status and one result per item asked for.
    /// </summary>
    public class ReadResponse
    {
        public ReadResponse(StatusCode status, ItemValueResultCollection resultCollection)
        {
            Status = status;
            ResultCollection = resultCollection;
        }

        public StatusCode Status { get; private set; }
        public ItemValueResultCollection ResultCollection { get; private set; }
    }

    /// <summary>
    /// Raised by a subscription after it has read its items.
    /// </summary>
    public class WriteResponse
    {
        public WriteResponse(StatusCode status, ItemResultCollection resultCollection)
        {
            Status = status;
            ResultCollection = resultCollection;
        }

        public StatusCode Status { get; private set; }
        public ItemResultCollection ResultCollection { get; private set; }
    }

    public class SubscriptionEvent : System.EventArgs
    {
        public SubscriptionEvent(ReadResponse response)
        {
            Response = response;
        }

        public ReadResponse Response { get; private set; }
    }
}
