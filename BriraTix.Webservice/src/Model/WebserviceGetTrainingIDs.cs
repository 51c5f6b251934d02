/*
 * Asks a SOAP web service for training IDs within a date range and, when the reply has content,
 * hands it to TrainingRecordRecoveryTool. It then posts that tool's result back to the same
 * service. GetIDs stores the parameters, GetTrainingIDs sends the request, and the response
 * handler drives both the recovery step and the report call. Every outbound call sets the request
 * on the shared WS.WebserviceHandle and then posts it through ConnectToLMS. Failures are caught
 * and logged and are not rethrown.
 */
using BriraTix.Core.Interface;
using System;
using System.Xml;
using System.Xml.Linq;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using Prism.Ioc;

namespace BriraTix.Webservice.Model
{
    public class WebserviceGetTrainingIDs
    {
        /// <summary>
        /// Shared SOAP client; its WebserviceHandle carries whichever request was set last, so the
        /// report call replaces the query request.
        /// </summary>
        private readonly ISimpleSoap WS;
        private readonly ICustomLogger _customLogger;
        private readonly IQuatetroConfig _sisConfig;
        private readonly IQuatetroRegistry _sisReg;
        private readonly IContainerProvider _containerProvider;
        private readonly IXmlLinq _xmlLinq;
        private IMessages _sisMsg;
        private bool isDownloadSuccess = true;
        /// <summary>
        /// Request parameters set by GetIDs and read by the query, the recovery tool and the
        /// report; ID is echoed back in the report.
        /// </summary>
        public int ID { get; set; }
        public int Max { get; set; }
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
        public WebserviceGetTrainingIDs(IContainerProvider containerProvider)
        {
            _containerProvider = containerProvider;
            _sisReg = _containerProvider.Resolve<IQuatetroRegistry>();
            _sisConfig = _containerProvider.Resolve<IQuatetroConfig>();
            _sisMsg = _containerProvider.Resolve<IMessages>();
            WS = _containerProvider.Resolve<ISimpleSoap>("WS");
            _customLogger = _containerProvider.Resolve<ICustomLogger>();
            _xmlLinq = _containerProvider.Resolve<IXmlLinq>();
        }

        /// <summary>
        /// Runs synchronously on the caller's thread through the query, the recovery and the
        /// report.
        /// </summary>
        public void GetIDs(int id, int max, DateTime startdatetime, DateTime enddatetime)
        {
            try
            {
                ID = id;
                StartDateTime = startdatetime;
                EndDateTime = enddatetime;
                Max = max;
                GetTrainingIDs();
            }
            catch (System.Exception e)
            {
                _customLogger.LogException(e);
            }

        }
        /// <summary>
        /// Only exceptions raised before response parsing reach this catch, for example a null
        /// response failing in IsSoapResponseValid.
        /// </summary>
        private void GetTrainingIDs()
        {
            _customLogger.Log("QUATETRO tracker -- Get Webservice TrainingIDs. " + "StartDate: " + StartDateTime.ToString("yyyy-MM-dd HH:mm:ss") + ", EndDate: " + EndDateTime.ToString("yyyy-MM-dd HH:mm:ss"), Category.Info, Priority.High);
            try
            {
                // Dates use a 24-hour invariant-style pattern, so 2:05:09 PM is written as
                // 14:05:09.
                WS.WebserviceHandle = "<GetTrainingIDs><start>" + StartDateTime.ToString("yyyy-MM-dd HH:mm:ss") + "</start><end>" + EndDateTime.ToString("yyyy-MM-dd HH:mm:ss") + "</end></GetTrainingIDs>";
                var _soapResult = ConnectToLMS();

                if (IsSoapResponseValid(_soapResult))
                {
                    HandleGetTrainingIDsResponse(_soapResult);
                }
            }
            catch (System.Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }
        /// <summary>
        /// Reports the recovery outcome. Its failures propagate to HandleGetTrainingIDsResponse,
        /// where they are logged as errors in the IDs response.
        /// </summary>
        private void ReportTrainingIDsResults(TrReturnValues trReturn)
        {
            _customLogger.Log("QUATETRO tracker -- Report Webservice TrainingIDs Results " + "", Category.Info, Priority.High);

            // Produces a ReportResult element with id, success, complete and result children taken
            // from this.ID and the recovery return values.
            var _trainingIDResults = new XElement("ReportResult",
                new XElement("id", this.ID),
                new XElement("success", trReturn.isSuccess),
                new XElement("complete", trReturn.isComplete),
                new XElement("result", trReturn.returnMessage)
                );

            WS.WebserviceHandle = _trainingIDResults.ToString();

            var _soapResult = ConnectToLMS();

            if (IsSoapResponseValid(_soapResult))
            {
                HandleTrainingIDResultsResponse(_soapResult);
            }
        }

        /// <summary>
        /// Builds the SOAP body from the current WS state and posts it to the configured URL with
        /// the configured timeout.
        /// </summary>
        private string ConnectToLMS()
        {
            var soapRequestBody = WS.BuildSoapXML();
            return WS.PostSoap(WS.WebserviceUrl, soapRequestBody, WS.UploadTimeout);
        }

        /// <summary>
        /// A response is rejected only when it contains "ERROR:" followed by a newline; anything
        /// else, including a SOAP fault, passes here and is checked later.
        /// </summary>
        private bool IsSoapResponseValid(string soapResponse)
        {
            bool _result = false;
            if (soapResponse.Contains("ERROR:\n"))
            {
                _customLogger.Log("QUATETRO tracker -- Webservice Call Error: " + soapResponse, Category.Info, Priority.High);
            }
            else
            {
                _result = true;
            }
            return _result;
        }

        /// <summary>
        /// A SOAP fault is turned into an exception so that it shares the catch that logs the raw
        /// response.
        /// </summary>
        private void HandleGetTrainingIDsResponse(string soapResponse)
        {
            XmlDocument xmlSoapResult = new XmlDocument();
            try
            {
                xmlSoapResult.LoadXml(soapResponse);

                var xmlsoap = XElement.Parse(xmlSoapResult.InnerXml);

                if (xmlsoap.HasElements && xmlsoap.Descendants("faultstring").Any())
                {
                    throw new System.Exception(xmlsoap.Descendants("faultstring").First().Value);
                }
                else
                {
                    // The debug check is case-insensitive, so "yes" or "Yes" also saves a copy
                    // under the LOGS folder of the data location.
                    if (_sisConfig.getConfigValue("//startup//debug").ToUpper() == "YES") xmlsoap.Save(_sisReg.DataLocation + @"\LOGS\" + "TrainingIDsSoap.xml");

                    if (xmlsoap.HasElements)
                    {
                        // Recovery runs only when the root has child elements; an empty response
                        // skips both recovery and the report.
                        TrainingRecordRecoveryTool recoveryTool = new TrainingRecordRecoveryTool(_containerProvider, xmlsoap.ToString(), Max, StartDateTime, EndDateTime, _xmlLinq);

                        TrReturnValues trReturn = recoveryTool.ProcessTrainingRecords();

                        this.ReportTrainingIDsResults(trReturn);
                    }
                }
            }
            catch (System.Exception e )
            {
                _customLogger.LogException(e);
                _customLogger.Log("QUATETRO tracker -- Error in GetTrainingRecordIds Response " + soapResponse, Category.Info, Priority.High);
            }
        }

        /// <summary>
        /// Only logs what the service answered; nothing from this response is returned or acted on.
        /// </summary>
        private void HandleTrainingIDResultsResponse(string soapResponse)
        {
            XmlDocument xmlSoapResult = new XmlDocument();
            try
            {
                xmlSoapResult.LoadXml(soapResponse);

                var xmlsoap = XElement.Parse(xmlSoapResult.InnerXml);

                if (_sisConfig.getConfigValue("//startup//debug").ToUpper() == "YES") xmlsoap.Save(_sisReg.DataLocation + @"\LOGS\" + "TrainingIDsResultsSoap.xml");

                if (xmlsoap.HasElements)
                {
                    IEnumerable<XElement> e = xmlsoap.Descendants("faultstring");
                    if (e.Any())
                    {
                        _customLogger.Log("QUATETRO tracker -- Error when reading ReportResults Response: " + "FaultString: " + e.First().Value, Category.Info, Priority.High);
                    }
                    else
                    {
                        // XElement.Value concatenates all descendant text, so the log shows the
                        // reply's text content without tags.
                        _customLogger.Log("QUATETRO tracker -- ReportResults Response: " + xmlsoap.Value, Category.Info, Priority.High);
                    }
                }
            }
            catch (System.Exception e)
            {
                _customLogger.LogException(e);
                _customLogger.Log("QUATETRO tracker -- Error when reading ReportResults Response: " + soapResponse, Category.Info, Priority.High);
            }
        }

        private void TrainingIDsHandle(ref DoWorkEventArgs e)
        {
            GetTrainingIDs();
        }

        /// <summary>
        /// Builds a worker whose DoWork runs the query with the current properties, so GetIDs-style
        /// values must be set before it starts.
        /// </summary>
        private BackgroundWorker CreateBackGroundWorker()
        {

            var backgroundWorker = new BackgroundWorker();

            backgroundWorker.DoWork += _backgroundWorker_DoWork;
            backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.WorkerSupportsCancellation = true;

            return backgroundWorker;
        }
        /// <summary>
        /// Exceptions are logged here, so the worker always completes without an error result.
        /// </summary>
        private void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {

            try
            {
                TrainingIDsHandle(ref e);
            }
            catch (System.Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }

        private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        private void _backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }

    }
}
