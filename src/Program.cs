/*
 * Builds and runs a generic host that logs through Serilog, registers settings and services,
 * schedules Quartz jobs and can run as a Windows service; Run blocks until the host stops.
 */
using Microsoft.Extensions.Hosting;
using Quartz;
using Serilog;
using websockets;

public class Program
{
    public static void Main(string[] args)
    {
        CreateHostBuilder(args)
            .Build()
            .Run();
    }

    public static IHostBuilder CreateHostBuilder(string[] args) =>
        Host.CreateDefaultBuilder(args)
            .UseSerilog()
            .ConfigureServices((hostContext, services) =>
            {
                // Must precede AddQuartzJobs, which builds a provider and reads the Settings
                // registered here.
                services.AddDependencies(hostContext.Configuration);
                services.AddQuartzJobs();
                services.AddQuartzHostedService(options =>
                {
                    // when shutting down we want jobs to complete gracefully
                    options.WaitForJobsToComplete = true;
                });
            }).UseWindowsService();
}
