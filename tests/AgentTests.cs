/*
 * These xUnit tests run the agent against a local HttpListener that plays the websocket server.
 * The first test starts the whole host and checks the upgrade request and its headers. The second
 * calls WebSocketService.Connect directly through a failed attempt, an open connection, a repeated
 * call and a reconnect after the server closes.
 */
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using websockets;
using Xunit;

public class AgentTests
{
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

    /// <summary>
    /// Binding to port 0 lets the OS pick an unused port, which is read back and released so the
    /// listener and the agent can share it.
    /// </summary>
    private static int FreePort()
    {
        var tcp = new TcpListener(IPAddress.Loopback, 0);
        tcp.Start();
        var port = ((IPEndPoint)tcp.LocalEndpoint).Port;
        tcp.Stop();
        return port;
    }

    private static HttpListener Listen(int port)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        return listener;
    }

    /// <summary>
    /// Settings are passed as command-line arguments. Domain is not set here, so the "ADM" asserted
    /// below comes from the host's own configuration.
    /// </summary>
    private static IHost BuildHost(int port) => Program.CreateHostBuilder(
    [
        $"--webSocketSettings:WebSocketUrl=ws://127.0.0.1:{port}/",
        "--webSocketSettings:WebSocketKey=test-key",
        "--webSocketSettings:Cvr=87654321",
    ]).Build();

    [Fact]
    public async Task StartedAgentConnectsToServerWithItsKeyCvrAndDomain()
    {
        var port = FreePort();
        using var listener = Listen(port);
        using var host = BuildHost(port);
        await host.StartAsync();

        // The 30-second limit makes a host that never connects fail the test instead of hanging
        // it.
        var context = await listener.GetContextAsync().WaitAsync(Timeout);
        Assert.True(context.Request.IsWebSocketRequest);
        Assert.Equal("test-key", context.Request.Headers["WebSocketKey"]);
        Assert.Equal("87654321", context.Request.Headers["Cvr"]);
        Assert.Equal("ADM", context.Request.Headers["Domain"]);
        // Accepting the upgrade lets the agent's ConnectAsync finish before the host stops.
        await context.AcceptWebSocketAsync(null);

        await host.StopAsync();
    }

    [Fact]
    public async Task ConnectKeepsOneConnectionAndReconnectsAfterItCloses()
    {
        var port = FreePort();
        using var host = BuildHost(port);
        var service = host.Services.GetRequiredService<WebSocketService>();

        // Nothing listening: the failure is logged, not thrown.
        await service.Connect().WaitAsync(Timeout);

        using var listener = Listen(port);
        // Connect is started but not awaited, because ConnectAsync waits for the upgrade that only
        // the accept below sends.
        var connecting = service.Connect();
        var server = await (await listener.GetContextAsync().WaitAsync(Timeout)).AcceptWebSocketAsync(null);
        await connecting.WaitAsync(Timeout);

        // While open, Connect opens no second connection.
        var next = listener.GetContextAsync();
        await service.Connect().WaitAsync(Timeout);
        Assert.False(next.IsCompleted);

        // The server closes; the service answers, and the next Connect opens a new connection.
        await server.WebSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None).WaitAsync(Timeout);
        // CloseAsync waits for the agent's close reply, so the socket is no longer Open and this
        // Connect dials again.
        connecting = service.Connect();
        var again = await next.WaitAsync(Timeout);
        Assert.True(again.Request.IsWebSocketRequest);
        await again.AcceptWebSocketAsync(null);
        await connecting.WaitAsync(Timeout);
    }
}
