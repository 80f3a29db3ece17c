/*
 * Heartbeat message with text data, and its reply with a client count.
 */
namespace Seltefen.Base.Models.Transfer
{
    public class TransferHeartbeat
    {
        public string Data { get; set; }
    }

    public class TransferHeartbeatResponse
    {
        public int ConnectedClients { get; set; }
    }
}
