/*
 * Root object the whole configuration binds onto, grouping general and WebSocket settings.
 */
using websockets.Config;

namespace websockets
{
    public class Settings
    {
        public GeneralSettings GeneralSettings { get; set; }
        public WebSocketSettings webSocketSettings { get; set; }
    }
}
