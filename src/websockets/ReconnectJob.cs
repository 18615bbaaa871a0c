/*
 * Quartz job that awaits WebSocketService.Connect on each trigger; DisallowConcurrentExecution
 * keeps a slow connect from overlapping the next 30-second firing.
 */
using Microsoft.Extensions.DependencyInjection;
using Quartz;

namespace websockets;

[DisallowConcurrentExecution]
internal class ReconnectJob : JobBase<ReconnectJob>
{
    private readonly WebSocketService webSocketService;

    public ReconnectJob(IServiceProvider sp) : base(sp)
    {
        webSocketService = sp.GetService<WebSocketService>();
    }

    public override async Task Execute(IJobExecutionContext context)
    {
        await webSocketService.Connect();
    }
}
