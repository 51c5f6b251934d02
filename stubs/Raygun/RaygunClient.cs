// Plain stand-in for the Mindscape.Raygun4Net crash-reporting client (not served here).
// It holds the members Alchemy.Logging calls and sends nothing.
using System;
using System.Threading.Tasks;

namespace Mindscape.Raygun4Net
{
    public class RaygunSettings
    {
        public Uri ApiEndpoint { get; set; }
        public string ApplicationVersion { get; set; }
        public string ApiKey { get; set; }
    }

    public class RaygunClient
    {
        private readonly RaygunSettings _settings;

        public RaygunClient(RaygunSettings settings)
        {
            _settings = settings;
        }

        /// <summary>Would report the exception to the crash-reporting service; the stand-in sends nothing.</summary>
        public Task SendAsync(Exception exception)
        {
            return Task.CompletedTask;
        }
    }
}
