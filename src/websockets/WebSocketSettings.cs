/*
 * WebSocket connection options bound from configuration; Domain stays "ADM" when configuration
 * omits it.
 */
namespace websockets
{
    public class WebSocketSettings
    {
        public string WebSocketKey { get; set; }
        public string WebSocketUrl { get; set; }
        public string Domain { get; set; } = "ADM";
        public string Cvr { get; set; }
    }
}
