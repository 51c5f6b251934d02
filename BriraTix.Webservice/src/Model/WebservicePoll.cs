/*
 * Polls a SOAP webservice for pending commands and acts on those it recognizes. StartService runs
 * GetPollCommands on a background worker that is created once and reused. GetPollCommands posts a
 * Poll request and drops text error replies; HandleResponse parses the remaining XML into
 * PollCommand items. Only RESENDTRS commands are acted on: their parameters, with defaults filled
 * in, become an ID, a maximum count and a date range passed to WebserviceGetTrainingIDs.GetIDs.
 * The constructor resolves every dependency from the container, and StartService resolves the
 * logger again on each start.
 */
namespace BriraTix.Webservice.Model;

using System;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Core.Interface;
using Prism.Ioc;

/// <summary>
/// Checks the LMS for any commands from the LMS to perform on the machine.
/// </summary>
public partial class WebservicePoll
{
    private readonly ISimpleSoap WS;
    private readonly IQuatetroConfig  _sisConfig;
    private readonly IQuatetroRegistry  _sisReg;
    private readonly IContainerProvider _containerProvider;

    private BackgroundWorker _backgroundWorker;
    private ICustomLogger _customLogger;
    private IMessages _sisMsg;
    /// <summary>
    /// Reset to true at each StartService and set false when the worker's poll throws.
    /// </summary>
    private bool isDownloadSuccess = true;

    public WebservicePoll(IContainerProvider containerProvider)
    {
        this._containerProvider = containerProvider;

        _sisReg = _containerProvider.Resolve<IQuatetroRegistry>();
        _sisConfig = _containerProvider.Resolve<IQuatetroConfig>();
        _sisMsg = _containerProvider.Resolve<IMessages>();
        WS = _containerProvider.Resolve<ISimpleSoap>("WS");
        _customLogger =  _containerProvider.Resolve<ICustomLogger>();
    }


    public void GetPollCommands()
    {
        _customLogger.Log("QUATETRO tracker -- Poll Webservice for Commands ", Category.Info, Priority.Low);
        // Set on the shared WS instance before the request is built and posted, and it stays set
        // after the call.
        WS.WebserviceHandle = "<Poll />";
        string soapResponse = ConnectToLMS();

        if (IsSoapResponseValid(soapResponse)) {
            HandleResponse(soapResponse);
        }
    }

    /// <summary>
    /// Connects to the LMS.
    /// </summary>
    /// <returns>System.String.</returns> 
    private  string ConnectToLMS()
    {

        string soapXML = WS.BuildSoapXML();
        return WS.PostSoap(WS.WebserviceUrl, soapXML, WS.UploadTimeout);
    }

    /// <summary>
    /// Determines whether [is soap response valid] [the specified soap response].
    /// </summary>
    /// <returns><c>true</c> if [is soap response valid] [the specified soap response]; otherwise, <c>false</c>.</returns>
    private bool IsSoapResponseValid(string soapResponse) {

        var hasValidResponse = false;
        // A reply containing this marker is logged and treated as invalid, so HandleResponse is
        // skipped for it.
        if (soapResponse.Contains("ERROR:\n"))
        {
            _customLogger.Log("QUATETRO tracker -- Webservice Call Error: "
                     + soapResponse, Category.Info, Priority.Low);
        }
        else {
            hasValidResponse = true;
        }

        return hasValidResponse;
    }


    /// <summary>
    /// Handles the response.
    /// </summary>
    /// <param name="soapResponse">The soap response.</param>
    private void HandleResponse(string soapResponse) {

        XmlDocument xmlDoc = new XmlDocument();

        try
        {
            // LoadXml throws on malformed text, and the catch below logs that failure along with
            // the raw response.
            xmlDoc.LoadXml(soapResponse);
            XElement doc = XElement.Parse(xmlDoc.InnerXml);

            // A SOAP fault is turned into an exception carrying its faultstring, so it ends up
            // logged by the catch below.
            if ((doc.HasElements) && (doc.Descendants("faultstring").Any()))
            {
                throw new Exception(doc.Descendants("faultstring").First().Value);
            }

            // The comparison ignores case; each debug poll overwrites the same CommandPollSoap.xml
            // under the LOGS folder.
            if (_sisConfig.getConfigValue("//startup//debug").ToUpper() == "YES")
            {
                doc.Save(_sisReg.DataLocation + @"\LOGS\CommandPollSoap.xml");
            }

            // A root element with children but no item descendants runs the loop zero times and
            // logs nothing.
            if (doc.HasElements)
            {
                // Each item element becomes one PollCommand, and a missing child element leaves
                // its field null.
                foreach (PollCommand pc in from s in doc.Descendants("item")
                    let id = s.Element("id")
                    let command = s.Element("command")
                    let parms = s.Element("parms")
                    let archived = s.Element("archived")
                    let description = s.Element("description")
                    let creator = s.Element("creator")
                    let dateCreated = s.Element("dateCreated")
                    select new PollCommand
                    {
                        // Parms splits on ';' and then on '=', so "max=5;endDateTime=05-03-2021"
                        // gives {max: "5", endDateTime: "05-03-2021"}. A segment without '=' or a
                        // repeated key throws, which ends the whole loop in the catch.
                        ID = (id == null ? (string)null : s.Element("id").Value),
                        Command = (command == null ? (string)null : s.Element("command").Value),
                        Parms = (parms == null ? null : s.Element("parms").Value.Split(';').Select(x => x.Split('=')).ToDictionary(x => x[0], x => x[1])),
                        Archived = (archived == null ? (string)null : s.Element("archived").Value),
                        Description = (description == null ? (string)null : s.Element("description").Value),
                        Creator = (creator == null ? (string)null : s.Element("creator").Value),
                        DateCreated = (dateCreated == null ? (string)null : s.Element("dateCreated").Value)
                    })
                {
                    // The match ignores case, and commands other than RESENDTRS are passed over.
                    if (pc.Command.ToUpper() == "RESENDTRS")
                    {
                        string max;
                        if (pc.Parms != null && pc.Parms.Any(p => p.Key == "max")) {
                            max = pc.Parms.First(p => p.Key == "max").Value;
                        } 
                        else {
                            // The default used when the command carries no max parameter.
                            max = "10";
                        }
       
                        string startDateTime;
                        if (pc.Parms != null && pc.Parms.Any(p => p.Key == "startDateTime")) {
                            startDateTime = pc.Parms.First(p => p.Key == "startDateTime").Value;
                        }
                        else{
                            // With no startDateTime, the range starts from a fixed early date.
                            startDateTime = "01-10-2012";
                        }

                        string endDateTime;
                        if (pc.Parms != null && pc.Parms.Any(p => p.Key == "endDateTime"))
                        {
                            endDateTime = pc.Parms.First(p => p.Key == "endDateTime").Value;
                        }
                        else
                        {
                            // With no endDateTime, the range runs to today.
                            endDateTime = DateTime.Now.ToString("dd-MM-yyyy");
                        }

                        // Dates are read as day-month-year with dashes, so "05-03-2021" means 5
                        // March. Text that does not parse throws into the catch below.
                        System.Globalization.DateTimeFormatInfo format = new System.Globalization.DateTimeFormatInfo
                        {
                            ShortDatePattern = "dd-MM-yyyy",
                            ShortTimePattern = "hh:mm:ss",
                            DateSeparator = "-",
                            TimeSeparator = ":"
                        };

                        DateTime startDate = Convert.ToDateTime(startDateTime, format);
                        DateTime endDate = Convert.ToDateTime(endDateTime, format);

                        WebserviceGetTrainingIDs webserviceGetTrainingIDs;

                        webserviceGetTrainingIDs = new WebserviceGetTrainingIDs(_containerProvider);
                        // A null ID converts to 0, and non-numeric text throws. A new
                        // WebserviceGetTrainingIDs is built for each command.
                        webserviceGetTrainingIDs.GetIDs(Convert.ToInt32(pc.ID), Convert.ToInt32(max), startDate, endDate);
                    }
                }
            }
            else
            {
                _customLogger.Log("QUATETRO tracker -- No commands to run", Category.Info, Priority.Low);
            }
        }
        catch(Exception ex) {

            // Any failure here stops the processing of every later item in the same reply.
            _customLogger.LogException(ex);
            _customLogger.Log("QUATETRO tracker -- bad soap response " + soapResponse, Category.Info, Priority.Low);
        }
    }


    /// <summary>
    /// Starts the service.
    /// </summary>
    public void StartService()
    {
        try
        {
            // Resolved again on each start, replacing the logger instance taken in the
            // constructor.
            _customLogger = _containerProvider.Resolve<ICustomLogger>();

            isDownloadSuccess = true;
            // The worker is built only on the first start. Calling RunWorkerAsync while it is
            // still busy throws InvalidOperationException, which is logged below.
            if (_backgroundWorker == null)
            {
                _backgroundWorker = CreateBackGroundWorker();
            }
            _backgroundWorker.RunWorkerAsync();
        }
        catch (Exception ex)
        {
            _customLogger.LogException(ex);
        }
    }


    /// <summary>
    /// Creates the back ground worker.
    /// </summary>
    /// <returns><br /></returns>
    private BackgroundWorker CreateBackGroundWorker()
    {
        // Progress reporting and cancellation are enabled, and only DoWork and RunWorkerCompleted
        // are wired.
        BackgroundWorker bw = new()
        {
            WorkerReportsProgress = true,
            WorkerSupportsCancellation = true,
        };

        bw.DoWork += _backgroundWorker_DoWork;
        bw.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;

        return bw;
    }

    private void _backgroundWorker_DoWork(object sender,
        DoWorkEventArgs e)
    {
        try
        {
            QuatetroManagerCommandHandle(ref e);
        }
        catch (Exception)
        {
            // HandleResponse catches its own errors, so this catches failures from the earlier
            // steps, such as building or posting the request.
            isDownloadSuccess = false;
        }
    }

    /// <summary>
    /// Completion is not acted on, so a failed poll is visible only through isDownloadSuccess.
    /// </summary>
    private void _backgroundWorker_RunWorkerCompleted(object sender,
        RunWorkerCompletedEventArgs e)
    {
    }

    /// <summary>
    /// Handles the Quatetro manager command.
    /// </summary>
    /// <param name="e">The work event arguments.</param>
    private void QuatetroManagerCommandHandle(ref DoWorkEventArgs e)
    {
        // Runs on the worker thread, and the event arguments are not passed any further.
        GetPollCommands();
    }
}
