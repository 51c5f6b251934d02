/*
 * Supplies the web side of the host: dependency registrations shared by controllers, workers and
 * the SignalR hub, and the request pipeline. A named HttpClient targets the ApiHost:Urls address
 * with a timeout from configuration. The registry abstraction is picked by operating system.
 * Logging, progress, configuration and registry services are singletons, while the update,
 * download and status services are scoped, so singleton hosted workers must create a scope to
 * resolve them. Configure maps controllers and the update hub at /hub/updates.
 */
using Alchemy.Player.UpdaterService.Application.Interfaces;
using Alchemy.Player.UpdaterService.Application.Services;
using Alchemy.Player.UpdaterService.Application.Services.Infrastructure;
using Alchemy.Player.UpdaterService.Hubs;
using Alchemy.Player.UpdaterShared.Interfaces;
using Alchemy.Player.UpdaterShared.Models;
using Alchemy.Player.UpdaterShared.Util;
using Alchemy.RestApi;
using Alchemy.RestApi.Interfaces;

namespace Alchemy.Player.UpdaterService
{
    public class Startup
    {
        private readonly IConfiguration _configuration;

        /// <summary>
        /// Receives the host's configuration, which includes the sources layered in by Program.
        /// </summary>
        public Startup(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        public void ConfigureServices(IServiceCollection services)
        {
            services.AddControllers();

            // This delegate runs each time an ApiHostClient is created, so both settings are read
            // per client rather than once at startup.
            services.AddHttpClient("ApiHostClient", client =>
            {
                // Set a timeout so the UI doesn't wait forever if the Player Service is down
                client.Timeout = TimeSpan.FromSeconds(_configuration.GetValue<int>("HttpClientTimeoutSeconds"));

                // The missing-key exception surfaces when a client is created, not when services
                // are registered.
                string remoteUrl = _configuration["ApiHost:Urls"]
                    ?? throw new InvalidOperationException("ApiHost:Urls not found in config.");
                client.BaseAddress = new Uri(remoteUrl);
            });

            // Each scope gets its own RestTunables built with the argument "Player".
            services.AddScoped<IRestTunables>(_ =>
                new RestTunables("Player")
            );

            //REquired set dependency
            if (OperatingSystem.IsWindows())
            {
                // One wrapper instance is shared by every consumer for the life of the process.
                services.AddSingleton<IRegistryWrapper, UpdaterShared.Models.RegistryWrapper>();
            }
            else
            {
                // No registry off Windows: its stand-in keeps the values in registry.ini in the
                // working directory.
                services.AddSingleton<IRegistryWrapper>(new FileRegistry.FileRegistryWrapper("registry.ini"));
            }
            services.AddSingleton<ICustomLogger, CustomLogger>();
            services.AddSingleton<IProgressService, ProgressService>();
            services.AddSingleton<IQuatetroConfig, QuatetroConfig>();
            //Services
            services.AddScoped<IRestService, RestService>();
            // Scoped: one instance per DI scope, so singletons such as hosted workers must open a
            // scope to use them.
            services.AddScoped<IInstallerService, InstallerService>();
            services.AddScoped<IUpdateMetadataService, UpdateMetadataService> ();
            services.AddScoped<IUpdateStatusService, UpdateStatusService> ();
            services.AddScoped<IStatusService, StatusService>();
            services.AddScoped<IDownloadService, DownloadService>();
            
            // Add Blackbox version service
            services.AddScoped<IVersionService, BlackboxVersionService>();
            
            // Add Blackbox update service
            services.AddScoped<IBlackBoxUpdateService, BlackBoxUpdateWorker>();
            
            // Add SignalR
            services.AddSignalR();
        }

        public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
        {
            // The detailed exception page appears only when the hosting environment is
            // Development.
            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }

            // Routing must come before UseEndpoints so a request is matched before it is
            // dispatched.
            app.UseRouting();

            app.UseEndpoints(endpoints =>
            {
                // Exposes attribute-routed controllers.
                endpoints.MapControllers();
                
                // Map SignalR hub
                endpoints.MapHub<UpdateNotificationHub>("/hub/updates");
            });
        }
    }
}
