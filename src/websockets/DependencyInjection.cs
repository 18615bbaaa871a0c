/*
 * Sets up the global Serilog logger from configuration, binds the whole configuration root onto
 * one Settings object, and registers it with the Active Directory and WebSocket services as
 * singletons.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Serilog;

namespace websockets;

public static class DependencyInjection
{
    public static IServiceCollection AddDependencies(
        this IServiceCollection services,
        IConfiguration configuration)
    {
         // Replaces the static Log.Logger, which UseSerilog without arguments writes through.
         Log.Logger = new LoggerConfiguration()
            .ReadFrom.Configuration(configuration)
            .CreateLogger();

        var settings = new Settings();
        configuration.Bind(settings);

        services.AddSingleton(settings);
        services.AddSingleton<ActiveDirectoryService>();
        services.AddSingleton<WebSocketService>();
        return services;
    }
}
