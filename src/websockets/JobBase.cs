/*
 * Base for Quartz jobs that resolves a typed logger and the shared Settings from the provider at
 * construction, leaving Execute abstract.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Quartz;

namespace websockets;

public abstract class JobBase<T>(IServiceProvider sp) : IJob
{
    protected readonly ILogger<T> logger = sp.GetService<ILogger<T>>();
    protected readonly Settings settings = sp.GetService<Settings>();

    public abstract Task Execute(IJobExecutionContext context);
}
