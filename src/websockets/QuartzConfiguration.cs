/*
 * Registers Quartz with a single job, ReconnectJob, and a trigger that fires it every 30 seconds
 * indefinitely.
 */
using Microsoft.Extensions.DependencyInjection;
using Quartz;

namespace websockets;

public static class QuartzConfiguration
{
    public static IServiceCollection AddQuartzJobs(this IServiceCollection services)
    {
        // Builds a separate provider from the registrations made so far, so Settings resolves only
        // if AddDependencies ran first; otherwise GetService returns null.
        var sp = services.BuildServiceProvider();
        var settings = sp.GetService<Settings>();

        services.AddQuartz(q =>
        {
            // The same key ties the trigger below to this job.
            var reconnectJobKey = new JobKey("ReconnectJob");
            q.AddJob<ReconnectJob>(reconnectJobKey, j => j
                .WithDescription(reconnectJobKey.Name)
            );
            
            q.AddTrigger(t => t
                .WithIdentity("Reconnect Job Trigger")
                .ForJob(reconnectJobKey)
                .WithSimpleSchedule(b => b
                    .WithIntervalInSeconds(30)
                    .RepeatForever())
            );
        });

        return services;
    }
}
