/*
 * Boots the updater as a generic host with an embedded web server. Configuration comes from
 * appsettings.json, environment variables and command-line arguments, and the Startup pipeline and
 * four background workers are registered on the host. A file logger is created first, so start,
 * failure and stop banners are recorded even if the host never builds. The ApiHost:Urls value from
 * this early configuration becomes the listen address, and the whole configuration is layered into
 * the host's own. The --console argument selects a console lifetime; otherwise the Windows service
 * lifetime is used. Host exceptions are logged and rethrown so the process exits with a failure.
 */
using Alchemy.Player.UpdaterService.Workers;
using Alchemy.Player.UpdaterShared.Interfaces;
using Alchemy.Player.UpdaterShared.Util;

namespace Alchemy.Player.UpdaterService
{
    public class Program
    {
        /// <summary>
        /// Nullable because logger construction can throw; every later use goes through ?. so a
        /// missing logger skips logging without error.
        /// </summary>
        private static ICustomLogger? _logger;

        public static async Task Main(string[] args)
        {
            // Initialize logger BEFORE everything else
            try
            {
                // A constructor failure is swallowed by the catch below, leaving _logger null for
                // the rest of the run.
                _logger = new CustomLogger();
                _logger.Log("========================================", Category.Application, Priority.Important);
                _logger.Log("UpdaterService starting...", Category.Application, Priority.Important);
                _logger.Log($"Start time: {DateTime.Now:yyyy-MM-dd HH:mm:ss}", Category.Application, Priority.Important);
                _logger.Log($"Arguments: {string.Join(" ", args)}", Category.Application, Priority.Important);
                // The text Production is substituted only in this log line when the variable is
                // unset; the host reads the environment on its own.
                _logger.Log($"Environment: {Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT") ?? "Production"}", Category.Application, Priority.Important);
                _logger.Log("========================================", Category.Application, Priority.Important);
            }
            catch (Exception)
            {
                // If logging fails, the service continues without it
            }

            try
            {
                // Later sources override earlier ones: a command-line value beats an environment
                // variable, which beats the JSON file. The JSON file is required, so its absence
                // throws into the outer catch.
                var config = new ConfigurationBuilder()
                    .AddJsonFile("appsettings.json", optional: false)
                    .AddEnvironmentVariables()
                    .AddCommandLine(args)
                    .Build();

                // Startup reads the same key as the base address of its HttpClient, so the server
                // listens on the address that client calls.
                var urls = config["ApiHost:Urls"];
                _logger?.Log($"API Host URLs: {urls}", Category.Application, Priority.Medium);

                var host = Host.CreateDefaultBuilder(args)
                    .UseWindowsService()
                    .ConfigureWebHostDefaults(webBuilder =>
                    {
                        webBuilder.UseStartup<Startup>();
                        webBuilder.UseUrls(urls!);
                    })
                    .ConfigureLogging(logging =>
                    {
                        // Clear default providers to avoid conflicts
                        logging.ClearProviders();
                        // Add console logging as backup
                        logging.AddConsole();
                    })
                    .ConfigureServices(services =>
                    {
                        // Register background workers
                        services.AddHostedService<UpdaterWorker>();
                        // The generic host starts hosted services in registration order and stops
                        // them in reverse order.
                        services.AddHostedService<UpdateWorker>();
                        services.AddHostedService<BlackboxUpdateWorker>();
                        services.AddHostedService<PlayerWatcherWorker>();
                    })
                    .ConfigureAppConfiguration((hostingContext, configBuilder) =>
                    {
                        // Added last, so for any key present in both, this early-built
                        // configuration wins over the defaults from CreateDefaultBuilder.
                        configBuilder.AddConfiguration(config);
                    });

                // Add console support if specified
                if (args.Contains("--console"))
                {
                    // Only an exact --console entry in args takes this branch.
                    host = host.UseConsoleLifetime();
                    _logger?.Log("Running in console mode", Category.Application, Priority.Medium);
                }
                else
                {
                    host = host.UseWindowsService();
                    _logger?.Log("Running as Windows Service", Category.Application, Priority.Medium);
                }

                _logger?.Log("Building host...", Category.Application, Priority.Medium);
                // RunAsync returns only once the host shuts down, so the next log line marks a
                // normal stop.
                await host.Build().RunAsync();
                _logger?.Log("Host completed successfully", Category.Application, Priority.Important);
            }
            catch (Exception ex)
            {
                _logger?.LogException(ex);
                _logger?.Log($"UpdaterService terminated with error: {ex.Message}", Category.Exception, Priority.Important);
                throw; // Re-throw to let SCM know service failed
            }
            finally
            {
                // The finally block writes the stop banner on both paths, before a rethrown
                // exception leaves Main.
                _logger?.Log("========================================", Category.Application, Priority.Important);
                _logger?.Log("UpdaterService stopped", Category.Application, Priority.Important);
                _logger?.Log($"Stop time: {DateTime.Now:yyyy-MM-dd HH:mm:ss}", Category.Application, Priority.Important);
                _logger?.Log("========================================", Category.Application, Priority.Important);
            }
        }
    }
}
