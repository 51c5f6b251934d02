/*
 * Builds the body of the support e-mail from the machine name, the Windows version, three version
 * values and the data folder in the registry wrapper, and the locale in the config. Each label and
 * value is HTML-encoded before it goes into its table cell.
 */
using System;
using System.Linq;
using System.Net;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.Main.ViewModel
{
    /// <summary>
    /// The body of the one-time e-mail to support: this installation's machine, Windows, versions,
    /// language and data folder, as an HTML table.
    /// </summary>
    public class SendMail
    {
        private readonly IContainerProvider _containerProvider;

        public SendMail(IContainerProvider containerProvider)
        {
            _containerProvider = containerProvider;
        }

        public string emailBody()
        {
            // Both services are resolved on every call, so the body reflects the values current at
            // the time of sending.
            var registry = _containerProvider.Resolve<IQuatetroRegistry>();
            var config = _containerProvider.Resolve<IQuatetroConfig>();
            var rows = new[]
            {
                ("Machine", Environment.MachineName),
                ("Windows", GetRegistry.GetWindowsVersion()),
                ("Player", registry.PlayerVersion),
                ("Templates", registry.TemplatesVersion),
                ("Content", registry.ModuleVersion),
                ("Language", config.getConfigValue("//startup//locale")),
                ("Data folder", registry.DataLocation),
            };
            // A row of ("Language", "en-US") becomes one tr with two td cells. A null value
            // encodes to null and interpolates as an empty cell. A value containing < or & is
            // escaped, so it cannot break the table markup.
            return "<table>" + string.Concat(rows.Select(r => $"<tr><td>{WebUtility.HtmlEncode(r.Item1)}</td><td>{WebUtility.HtmlEncode(r.Item2)}</td></tr>")) + "</table>";
        }
    }
}
