using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.Webservice.Model
{
    /// <summary>
    /// Outcome of a recovery, reported back to the server.
    /// </summary>
    public class TrReturnValues
    {
        public bool isSuccess { get; set; }
        public bool isComplete { get; set; }
        public string returnMessage { get; set; }
    }

    /// <summary>
    /// Puts archived training records the server does not hold back into the upload folder, so the
    /// next upload sends them again. The server's answer lists the training IDs it holds, one per
    /// element; a record's ID is its DateTimestamp (the session's start), read from the archived
    /// copy (ARas&lt;file&gt;.xml), which goes back under its own file name.
    /// </summary>
    public class TrainingRecordRecoveryTool
    {
        private const string ArchivePrefix = "ARas";
        private readonly IContainerProvider _containerProvider;
        private readonly string _xml;
        private readonly int _max;
        private readonly DateTime _start;
        private readonly DateTime _end;
        private readonly IXmlLinq _xmlLinq;

        public TrainingRecordRecoveryTool(IContainerProvider containerProvider, string xml, int max, DateTime start, DateTime end, IXmlLinq xmlLinq)
        {
            _containerProvider = containerProvider;
            _xml = xml;
            _max = max;
            _start = start;
            _end = end;
            _xmlLinq = xmlLinq;
        }

        /// <summary>
        /// At most max records are put back, oldest first, from the days start to end inclusive;
        /// the result is complete when no other missing record is left behind. A record that cannot
        /// be read is not counted.
        /// </summary>
        public TrReturnValues ProcessTrainingRecords()
        {
            var customLogger = _containerProvider.Resolve<ICustomLogger>();
            var dataLocation = _containerProvider.Resolve<IQuatetroRegistry>().DataLocation;
            var archive = Path.Combine(dataLocation, "QUATETRO_ARCHIVE");
            var upload = Path.Combine(dataLocation, "QUATETRO_DATA");
            try
            {
                var held = new HashSet<string>(XElement.Parse(_xml).Descendants()
                    .Where(e => !e.HasElements)
                    .Select(e => e.Value.Trim())
                    .Where(v => v.Length > 0));

                var missing = new List<(DateTime Written, string File)>();
                if (Directory.Exists(archive))
                {
                    foreach (var file in Directory.GetFiles(archive, ArchivePrefix + "*.xml"))
                    {
                        var id = _xmlLinq.LoadXml(file)?.Root?.Element("DateTimestamp")?.Value?.Trim();
                        if (string.IsNullOrEmpty(id) || held.Contains(id)
                            || !DateTime.TryParse(id, CultureInfo.InvariantCulture, DateTimeStyles.None, out var written)
                            || written.Date < _start.Date || written.Date > _end.Date)
                        {
                            continue;
                        }

                        missing.Add((written, file));
                    }
                }

                Directory.CreateDirectory(upload);
                var restored = 0;
                foreach (var record in missing.OrderBy(r => r.Written).Take(_max))
                {
                    File.Copy(record.File, Path.Combine(upload, Path.GetFileName(record.File).Substring(ArchivePrefix.Length)), true);
                    restored++;
                }

                var message = $"{restored} of {missing.Count} missing training records queued for upload";
                customLogger.Log("QUATETRO tracker -- " + message, Category.Info, Priority.High);
                return new TrReturnValues
                {
                    isSuccess = true,
                    isComplete = missing.Count <= _max,
                    returnMessage = message
                };
            }
            catch (Exception ex)
            {
                customLogger.LogException(ex);
                return new TrReturnValues { isSuccess = false, isComplete = false, returnMessage = ex.Message };
            }
        }
    }
}
