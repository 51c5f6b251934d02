/*
 * Reads the waiting records first and returns without probing the network when there are none.
 * Otherwise it checks the connection and posts each record in turn through the shared SOAP client.
 * An accepted record is archived and the upload date and this run's count are written to the
 * config at once, so an exception later in the loop still leaves the config matching what was
 * archived. Any exception ends the run and is only logged.
 */
using System;
using System.Globalization;
using System.Xml;
using BriraTix.Core.Interface;

namespace BriraTix.Webservice.Services
{
    /// <summary>
    /// Uploads the training records waiting in the data folder, one SOAP &lt;TrainingRecords&gt;
    /// call each, and archives each one the server accepts ("XML OK"). Used where there is no
    /// progress window (kiosk sign-out).
    /// </summary>
    public class TrainingRecordUpload : ITrainingRecordUpload
    {
        private const string Accepted = "XML OK";
        private readonly ISimpleSoap _ws;
        private readonly IQuatetroConfig _quatetroConfig;
        private readonly ICustomLogger _customLogger;
        private readonly IQuatetroRegistry _quatetroRegistry;
        private readonly INetConnection _netConnection;
        private readonly ITRModel _trModel;

        public TrainingRecordUpload(ISimpleSoap ws, IQuatetroConfig quatetroConfig, ICustomLogger customLogger,
            IQuatetroRegistry quatetroRegistry, INetConnection netConnection, ITRModel trModel)
        {
            _ws = ws;
            _quatetroConfig = quatetroConfig;
            _customLogger = customLogger;
            _quatetroRegistry = quatetroRegistry;
            _netConnection = netConnection;
            _trModel = trModel;
        }

        /// <summary>
        /// Stops at the first record the server does not accept, so the records stay in order.
        /// </summary>
        public void UploadTRs()
        {
            try
            {
                var records = _trModel.GetTrainingRecords();
                if (records.Length == 0)
                {
                    return;
                }

                if (!_netConnection.CheckNetConnectivity())
                {
                    _quatetroConfig.IsConnectedToInternet = false;
                    _customLogger.Log("QUATETRO tracker -- Upload TRs skipped, no connection", Category.Info, Priority.Medium);
                    return;
                }

                _customLogger.Log("QUATETRO tracker -- Uploading TRs. URL: " + _ws.Url, Category.Debug, Priority.High);
                var uploaded = 0;
                foreach (var record in records)
                {
                    var document = _trModel.LoadTr(record);
                    // A record that cannot be read is skipped and left where it is; unlike a
                    // refusal, it does not stop the records after it.
                    if (document?.Root == null)
                    {
                        _customLogger.Log("QUATETRO tracker -- TR could not be read: " + record.Name, Category.Warn, Priority.High);
                        continue;
                    }

                    // The record's root element is wrapped in the TrainingRecords element and
                    // assigned as the handle before BuildSoapXML is called, the same order the
                    // learner download uses.
                    _ws.WebserviceHandle = "<TrainingRecords>" + document.Root + "</TrainingRecords>";
                    var soapResponse = _ws.PostSoap(_ws.WebserviceUrl, _ws.BuildSoapXML(), _ws.UploadTimeout);
                    if (!IsAccepted(soapResponse))
                    {
                        _customLogger.Log("QUATETRO tracker -- TR upload refused: " + soapResponse, Category.Exception, Priority.High);
                        break;
                    }

                    // Archiving happens only after acceptance, so a refused record stays for the
                    // next run. The count restarts at zero each run and overwrites the config
                    // value: with three records and the second refused, the first is archived, the
                    // count is 1, and the second and third wait.
                    _trModel.MoveTrainingRecordToArchive(record);
                    uploaded++;
                    _quatetroConfig.UpdateConfigValue("//training_module//last_record_uploaded_date", DateTime.Now.ToString(CultureInfo.CurrentCulture));
                    _quatetroConfig.UpdateConfigValue("//training_module//no_of_records_uploaded", uploaded.ToString(CultureInfo.CurrentCulture));
                    _customLogger.Log("QUATETRO tracker -- TR uploaded. Status: Success", Category.Debug, Priority.High);
                }
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }

        /// <summary>
        /// The whole answer's text must be exactly "XML OK"; an error text, a fault or any other
        /// answer is a refusal.
        /// </summary>
        private static bool IsAccepted(string soapResponse)
        {
            // Null, empty and the client's ERROR: text are refused before any parsing.
            if (string.IsNullOrEmpty(soapResponse) || soapResponse.StartsWith("ERROR:", StringComparison.Ordinal))
            {
                return false;
            }

            try
            {
                var document = new XmlDocument();
                document.LoadXml(soapResponse);
                // LoadXml drops whitespace between elements by default, so an indented envelope
                // whose only text is XML OK still passes.
                return document.InnerText == Accepted;
            }
            catch (XmlException)
            {
                // An answer that is not XML counts as a refusal instead of an exception that would
                // end the run.
                return false;
            }
        }
    }
}
