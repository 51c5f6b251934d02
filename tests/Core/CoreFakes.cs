/*
 * In-memory fakes for the core's logger, configuration, registry and REST service, plus a small
 * HTTP file server, for use in tests. The logger keeps every message in one list in call order.
 * The configuration and the REST tunables answer from dictionaries, giving an empty string for a
 * missing key. FileHost picks a free loopback port and then answers requests on a background loop
 * until it is disposed.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using BriraTix.Core.Interface;

namespace BriraTix.Tests.Core
{
    /// <summary>Records what is logged.</summary>
    internal sealed class RecordingLogger : ICustomLogger
    {
        /// <summary>
        /// Every logging call below appends one string. Category, priority and type are dropped, so
        /// tests can only match on the text.
        /// </summary>
        public List<string> Entries { get; } = new List<string>();
        public void Log(string message, Category category, Priority priority) => Entries.Add(message);
        public void Log(string message, Category category, Priority priority, Type objectType) => Entries.Add(message);
        public void LogException(Exception ex) => Entries.Add(ex.Message);
        public void LogMessageBox(string message, Category category, Priority priority) => Entries.Add(message);
        public void LogExceptionMessage(Exception ex) => Entries.Add(ex.Message);
        /// <summary>
        /// Only the custom text is recorded, not the exception's message.
        /// </summary>
        public void LogExceptionDisplayCustomText(Exception ex, string customMessage) => Entries.Add(customMessage);
        /// <summary>
        /// This returns the live list rather than a copy, so anything logged later also shows up in
        /// a list already fetched.
        /// </summary>
        public List<string> GetEvents() => Entries;
        public void ResetEvents() => Entries.Clear();
    }

    /// <summary>Configuration values by XPath, in memory.</summary>
    internal sealed class MemoryConfig : IQuatetroConfig
    {
        public Dictionary<string, string> Values { get; } = new Dictionary<string, string>();
        public string xmlFileName { get; set; }
        public string DBConnectionString_OS { get; set; }
        public bool IsConnectedToInternet { get; set; }
        public string IsRestart { get; set; }
        public bool SuppressUpdate { get; set; }
        public bool BlackboxWillTriggerRestart { get; set; }
        public string StartupLocale { get; set; }
        /// <summary>
        /// A missing XPath gives string.Empty, never null. For example, with Values empty, any
        /// lookup gives "".
        /// </summary>
        public string getConfigValue(string strToFind) => Values.TryGetValue(strToFind, out var value) ? value : string.Empty;
        /// <summary>
        /// This adds the key or overwrites it, and always reports success.
        /// </summary>
        public bool UpdateConfigValue(string strToFind, string strValue) { Values[strToFind] = strValue; return true; }
        /// <summary>
        /// The child-node operations do nothing here: updates report false, and child values read
        /// as empty.
        /// </summary>
        public bool UpdateConfigValueWithChildren(string strToFind, List<string> strValues, string childElementName) => false;
        public bool AddNewNode(string strToFind, string strChildNodeName, string strValues) => false;
        public string GetConfigValueOfChildNodes(string strToFind) => string.Empty;
    }

    internal sealed class FixedRegistry : IQuatetroRegistry
    {
        public string PlayerVersion { get; set; }
        public string DataLocation { get; set; }
        public string ClientMediaLocation { get; set; }
        public string ModuleLocation { get; set; }
        public string QuatetroLocation { get; set; }
        public string ModuleVersion { get; set; }
        public string TemplatesVersion { get; set; }
        public string Version { get; set; }
        public string ManagerQuatetroToken { get; set; }
    }

    /// <summary>A REST service whose tunables are a dictionary; records the address it was given.</summary>
    internal sealed class TunableRestService : IRestService
    {
        /// <summary>
        /// This is what CreateClient returns. Set it to false to act out a failed client creation;
        /// RestUrl is recorded either way.
        /// </summary>
        public bool ClientCreated { get; set; } = true;
        public string RestUrl { get; private set; }
        public Dictionary<string, string> Tunables { get; } = new Dictionary<string, string>();
        public bool CreateClient(string restUrl) { RestUrl = restUrl; return ClientCreated; }
        /// <summary>
        /// A tunable that is not in the dictionary gives "", matching what MemoryConfig does for a
        /// missing key.
        /// </summary>
        public string GetTunable(string tunable) => Tunables.TryGetValue(tunable, out var value) ? value : "";
    }

    /// <summary>Serves the given texts by path over HTTP on 127.0.0.1; any other path, or a null text, is 404.</summary>
    internal sealed class FileHost : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public FileHost(Dictionary<string, string> files)
        {
            // Binding to port 0 makes the system choose a free port. Its number is read and the
            // probe is released so that HttpListener can take that port under its prefix.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            BaseUrl = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            // HttpListener prefixes must end in '/', which BaseUrl already does.
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    // Once Dispose closes the listener, the pending GetContextAsync throws, and
                    // returning here ends the loop.
                    try { context = await _listener.GetContextAsync(); }
                    catch (Exception) { return; }
                    // The lookup uses the URL's AbsolutePath, so keys must begin with '/' (e.g.
                    // "/updates/Version.txt") and any query string is ignored. A key mapped to
                    // null also gets a 404.
                    var found = files.TryGetValue(context.Request.Url.AbsolutePath, out var text) && text != null;
                    context.Response.StatusCode = found ? 200 : 404;
                    var body = Encoding.UTF8.GetBytes(found ? text : "not found");
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    // Closing the response sends it. Requests are handled one at a time, in order.
                    context.Response.Close();
                }
            });
        }

        public string BaseUrl { get; }

        /// <summary>
        /// Closing stops listening, which also ends the background loop.
        /// </summary>
        public void Dispose() => _listener.Close();
    }
}
