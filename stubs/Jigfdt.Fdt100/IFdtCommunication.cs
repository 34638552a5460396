// Stands in for the FDT 1.x frame interfaces: the communication channel that the frame hands the
// DTM. Only the members the DTM calls are declared.
namespace Jigfdt.Fdt100
{
    /// <summary>
    /// A communication channel to the device. A request goes out with an invoke id; its reply
    /// comes back later, on any thread, through the sink given with the request.
    /// </summary>
    public interface IFdtCommunication
    {
        /// <summary>
        /// Sends the request bytes. Returns false when the request cannot be sent; no reply
        /// follows then.
        /// </summary>
        bool TransactionRequest(string invokeId, byte[] request, IFdtCommunicationEvents callback);
    }

    /// <summary>
    /// Receives the replies of a communication channel.
    /// </summary>
    public interface IFdtCommunicationEvents
    {
        /// <summary>
        /// The reply to the request of the invoke id: the reply bytes, or null when the device
        /// refused the request.
        /// </summary>
        void OnTransactionResponse(string invokeId, byte[] response);
    }
}
