/*
 * Opens a client websocket to the configured URL, sending the key, Cvr and Domain as request
 * headers. It then reads messages on a background task and logs the text ones. Connect returns at
 * once while the held socket is open, so repeated calls keep a single connection. After the server
 * closes or a receive fails, the socket leaves the Open state and the next Connect builds a new
 * one.
 */
using System.Net.WebSockets;
using System.Text;
using Microsoft.Extensions.Logging;

namespace websockets;

/// <summary>
/// Keeps one websocket connection to the central server and logs what the server sends.
/// </summary>
public class WebSocketService(Settings settings, ILogger<WebSocketService> logger)
{
    private ClientWebSocket webSocket;

    public async Task Connect()
    {
        // A null field or any state other than Open, such as Closed or Aborted, falls through to a
        // fresh connection attempt.
        if (webSocket?.State == WebSocketState.Open)
            return;

        var webSocketSettings = settings.webSocketSettings;
        var client = new ClientWebSocket();
        try
        {
            // The headers tell the server which agent this is.
            client.Options.SetRequestHeader(nameof(webSocketSettings.WebSocketKey), webSocketSettings.WebSocketKey);
            client.Options.SetRequestHeader(nameof(webSocketSettings.Cvr), webSocketSettings.Cvr);
            client.Options.SetRequestHeader(nameof(webSocketSettings.Domain), webSocketSettings.Domain);
            await client.ConnectAsync(new Uri(webSocketSettings.WebSocketUrl), CancellationToken.None);
        }
        catch (Exception e)
        {
            // The next firing of ReconnectJob tries again.
            logger.LogWarning("Could not connect to {Url}: {Reason}", webSocketSettings.WebSocketUrl, e.Message);
            client.Dispose();
            return;
        }

        // The old socket is replaced only after the new one has connected, so a failed attempt
        // leaves the field untouched.
        webSocket?.Dispose();
        webSocket = client;
        logger.LogInformation("Connected to {Url}", webSocketSettings.WebSocketUrl);
        // Receive takes the client itself, not the field, so each loop keeps reading the socket it
        // was started for.
        _ = Task.Run(() => Receive(client, webSocketSettings.WebSocketUrl));
    }

    private async Task Receive(ClientWebSocket client, string url)
    {
        var buffer = new byte[4096];
        try
        {
            while (true)
            {
                using var message = new MemoryStream();
                WebSocketReceiveResult result;
                // A message can span several frames, so chunks of up to 4096 bytes are appended
                // until EndOfMessage.
                do
                {
                    result = await client.ReceiveAsync(buffer, CancellationToken.None);
                    message.Write(buffer, 0, result.Count);
                } while (!result.EndOfMessage);

                if (result.MessageType == WebSocketMessageType.Close)
                {
                    logger.LogInformation("Server at {Url} closed the connection", url);
                    // Sending our own close frame completes the handshake the server started.
                    await client.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
                    return;
                }
                if (result.MessageType == WebSocketMessageType.Text)
                    logger.LogInformation("Message from server: {Message}", Encoding.UTF8.GetString(message.ToArray()));
            }
        }
        catch (Exception e)
        {
            logger.LogWarning("Connection to {Url} lost: {Reason}", url, e.Message);
        }
    }
}
