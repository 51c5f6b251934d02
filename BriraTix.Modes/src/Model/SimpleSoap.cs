/*
 * Builds a SOAP envelope as text from this object's public settings and posts any payload to a
 * URL. BuildSoapXML joins the XML declaration and Envelope start tag, a Header of credential and
 * machine fields, a Body holding WebserviceHandle verbatim, and the closing tag. PostSoap sends a
 * string as UTF-8 over HTTP POST, optionally through the proxy set up by TestProxy, and returns
 * either the response text or an "ERROR:" string. The properties must be filled in before
 * BuildSoapXML, because each build reads their current values. GetMACAddress reads WMI on its own
 * and shares no state with the other methods.
 */
using BriraTix.Core.Interface;
using System;
using System.IO;
using System.Diagnostics;
using System.Management;
using System.Net;
using System.Windows.Input;

namespace BriraTix.Modes.Model
{
    /// <summary>
    /// Builds SOAP envelopes by string concatenation and posts them over HttpWebRequest, returning
    /// the raw response text.
    /// </summary>
    public class SimpleSoap : ISimpleSoap
    {
        /// <summary>
        /// Receives the debug timing lines and any caught exceptions from PostSoap, TestProxy and
        /// GetMACAddress.
        /// </summary>
        private readonly ICustomLogger _customLogger;
        /// <summary>
        /// Read only for the "//startup//debug" flag, which PostSoap looks up again before each
        /// timed step.
        /// </summary>
        private readonly IQuatetroConfig _quatetroConfig;
        /// <summary>
        /// Wraps attribute values during concatenation, so attr=Quote+v+Quote gives attr="v".
        /// </summary>
        private const string Quote = "\"";

        public string WebserviceHandle { get; set; }

        public string Protocol { get { return "https"; } }

        public string Url { get; set; }

        public string WebserviceUrl { get; set; }

        public string Decoding { get; set; }

        public string Worksite { get; set; }

        public string UserID { get; set; }

        public string Password { get; set; }

        public string MacAddress { get; set; }

        public string MachineName { get; set; }

        public string OperatingSystem { get; set; }

        public string QuatetroVersion { get; set; }

        public string WebserviceVersion { get; set; }

        public string Msgs { get; set; }

        public string Proxy { get; set; }

        public string ProxyPort { get; set; }

        public string ProxyUserID { get; set; }

        public string ProxyPassword { get; set; }

        public int DownloadTimeout { get; set; }

        public int UploadTimeout { get; set; }

        public string QuatetroRoleToken { get; set; }

        public ICommand InvokingCommand { get; set; }

        public ICommand NextCommandToExecute { get; set; }

        public SimpleSoap(ICustomLogger tempLogger, IQuatetroConfig quatetroConfig)
        {
            _customLogger = tempLogger;
            _quatetroConfig = quatetroConfig;
        }

        /// <summary>
        /// Never throws: failures come back as text starting with "ERROR:" followed by the message,
        /// trimmed. Timeout is in seconds.
        /// </summary>
        public string PostSoap(string url, string data, int timeout)
        {
            var validRequest = "";
            try
            {
                // The byte array is encoded once because ContentLength must count bytes, not
                // characters; "<a>é</a>" has 8 characters but 9 UTF-8 bytes.
                var tempVariable = System.Text.Encoding.UTF8.GetBytes(data);
                var webRequest = (HttpWebRequest)WebRequest.Create(url);
                                 // Lets the request answer an authentication challenge with the
                                 // current Windows user's credentials.
                                 webRequest.UseDefaultCredentials = true;

                // A null or empty token sends no X-Auth-Token header at all.
                if (!string.IsNullOrEmpty(QuatetroRoleToken))
                {
                    webRequest.Headers.Add("X-Auth-Token", QuatetroRoleToken);
                }

                // The debug flag is reread before each step, so a watch from an earlier step is
                // restarted only while debug stays on.
                System.Diagnostics.Stopwatch myWatch = null;
                // If getConfigValue returned null, calling Equals on it would throw, and the
                // general catch would turn the post into an "ERROR:" string.
                if (_quatetroConfig.getConfigValue(@"//startup//debug").Equals("YES", StringComparison.OrdinalIgnoreCase))
                {
                    _customLogger.Log("Before TestProxy();",
                        Category.Info, Priority.None);
                    myWatch = new System.Diagnostics.Stopwatch();
                    myWatch.Start();
                }

                // The proxy must be set before GetRequestStream opens the connection.
                TestProxy(webRequest);
                // The watch is non-null only when the debug flag was YES at the step before.
                if (myWatch != null)
                {
                    myWatch.Stop();
                    _customLogger.Log(string.Format("After TestProxy(); : {0} ms", myWatch.ElapsedMilliseconds),
                                Category.Info, Priority.None);
                }

                webRequest.Method = "POST";
                webRequest.ContentType = "text/plain";
                // ContentLength has to be set before GetRequestStream opens the connection, or it
                // can no longer change.
                webRequest.ContentLength = tempVariable.Length;
                // Seconds to milliseconds, so 30 becomes 30000.
                webRequest.Timeout = timeout * 1000;

                if (_quatetroConfig.getConfigValue(@"//startup//debug").Equals("YES", StringComparison.OrdinalIgnoreCase))
                {
                    _customLogger.Log("Before GetRequestStream();",
                        Category.Info, Priority.None);
                    myWatch = new System.Diagnostics.Stopwatch();
                    myWatch.Start();
                }

                // The timeout set above also bounds this connect step, not just the wait for the
                // response.
                var sendStream = webRequest.GetRequestStream();

                if (myWatch != null)
                {
                    myWatch.Stop();
                    _customLogger.Log(string.Format("After GetRequestStream(); : {0} ms", myWatch.ElapsedMilliseconds),
                                Category.Info, Priority.None);
                }
                
                sendStream.Write(tempVariable, 0, tempVariable.Length);
                // Closing the stream finishes the request body, which GetResponse below needs.
                sendStream.Close();

                if (_quatetroConfig.getConfigValue(@"//startup//debug").Equals("YES", StringComparison.OrdinalIgnoreCase))
                {
                    _customLogger.Log("Before GetResponse();",
                        Category.Info, Priority.None);
                    myWatch = new System.Diagnostics.Stopwatch();
                    myWatch.Start();
                }

                // For an HTTP error status, HttpWebRequest throws a WebException here, which the
                // first catch handles.
                var webResponse = (HttpWebResponse)webRequest.GetResponse();

                // Only a text/xml response is read; any other content type is reported as an error
                // string instead of being parsed.
                if (webResponse.ContentType.Contains("text/xml"))
                {
                    // This "after" log is written only for text/xml responses, so a wrong content
                    // type leaves that step's timing unlogged.
                    if (myWatch != null)
                    {
                        myWatch.Stop();
                        _customLogger.Log(string.Format("After GetResponse()(); : {0} ms", myWatch.ElapsedMilliseconds),
                                    Category.Info, Priority.None);
                    }

                    if (_quatetroConfig.getConfigValue(@"//startup//debug").Equals("YES", StringComparison.OrdinalIgnoreCase))
                    {
                        _customLogger.Log("Before GetResponseStream();",
                            Category.Info, Priority.None);
                        myWatch = new System.Diagnostics.Stopwatch();
                        myWatch.Start();
                    }

                    var receiveStream = webResponse.GetResponseStream();

                    if (myWatch != null)
                    {
                        myWatch.Stop();
                        _customLogger.Log(string.Format("After GetResponseStream()(); : {0} ms", myWatch.ElapsedMilliseconds),
                                    Category.Info, Priority.None);
                    }

                    // If the response has no stream, validRequest stays "" and the method returns
                    // an empty string.
                    if (receiveStream != null)
                        using (var readStream = new StreamReader(receiveStream))
                        {
                            validRequest = readStream.ReadToEnd();
                        }
                }
                else
                {
                    // After the final Trim the caller gets "ERROR:\nInvalid Content Type".
                    validRequest = "ERROR:\nInvalid Content Type\n";
                    _customLogger.Log(string.Format("Invalid content type returned. Content Type: {0}", webResponse.ContentType),
                                Category.Info, Priority.High);
                }

                // The response is closed only on this normal path, after its body has been read
                // into a string.
                webResponse.Close();
            }
            catch (WebException e)
            {
                // For example, a WebException with message "Timeout" comes back as
                // "ERROR:\nTimeout" once trimmed.
                validRequest = "ERROR:\n" + e.Message + "\n";
                _customLogger.LogException(e);
            }
            catch (Exception exp)
            {
                validRequest = "ERROR:\n" + exp.Message + "\n";
                _customLogger.LogException(exp);
            }
            // Trim strips the trailing newline from error strings and any whitespace around the
            // server's reply.
            return validRequest.Trim();
        }

        /// <summary>
        /// Sets the proxy only when Proxy is non-empty; a null Proxy throws inside the try and is
        /// just logged, leaving the default proxy.
        /// </summary>
        public void TestProxy(HttpWebRequest myWebRequest)
        {
            // A new WebProxy is built on each call, but it is attached to the request only when
            // Proxy has text.
            var webProxy = new WebProxy();
            var strProxy = "http://" + Proxy + ":" + ProxyPort;

            try
            {
                // An empty Proxy skips the setup, so the request keeps whatever proxy it already
                // had.
                if (Proxy.Length > 0)
                {
                    var newUri = new Uri(strProxy);
                    webProxy.Address = newUri;
                    // The credentials come straight from ProxyUserID and ProxyPassword, even when
                    // those are empty.
                    webProxy.Credentials = new NetworkCredential(ProxyUserID, ProxyPassword);
                    myWebRequest.Proxy = webProxy;
                }
            }
            catch (Exception e)
            {
                // A proxy string that is not a valid URI also lands here, and the request keeps
                // its default proxy.
                _customLogger.LogException(e);
            }
        }

        /// <summary>
        /// Parts are joined in envelope order: start, header, body, end; Msgs is cleared on every
        /// build.
        /// </summary>
        public string BuildSoapXML()
        {
            Msgs = "";

            string validRequest = "";
            // The parts are joined in envelope order: start, header, body, end.
            validRequest = validRequest + mRequestStart();
            validRequest = validRequest + mRequestHeader();
            validRequest = validRequest + mRequestBody();
            validRequest = validRequest + mRequestEnd();
            return validRequest;
        }

        /// <summary>
        /// Returns the first IP-enabled adapter's MAC, or an empty string if none is found or WMI
        /// fails.
        /// </summary>
        public string GetMACAddress()
        {
            string macAddress = string.Empty;
            try
            {
                // Each instance of this WMI class describes one network adapter's configuration.
                var mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
                var moc = mc.GetInstances();
                foreach (var mo in moc)
                {
                    // Once a MAC is found the rest are skipped but every object is still disposed.
                    if (macAddress == string.Empty)
                        if ((bool)mo["IPEnabled"])
                            macAddress = mo["MacAddress"].ToString();
                    mo.Dispose();
                }
            }
            catch
            {
                // Any WMI failure, including one part-way through the loop, discards a MAC that
                // was already found.
                macAddress = "";
            }

            return macAddress;
        }

        private string mRequestStart()
        {
            var validRequest = "";
            // Produces the declaration <?xml version="1.0" encoding="UTF-8"?>.
            validRequest = validRequest + @"<?xml version=" + Quote + @"1.0" + Quote + @" encoding=" + Quote + @"UTF-8" + Quote + @"?>";
            validRequest = validRequest + @"<SOAP-ENV:Envelope";
            // These namespace prefixes are declared on Envelope so that the header's xsi:type and
            // xsd:string values resolve.
            validRequest = validRequest + @" xmlns:xsi=" + Quote + @"http://www.w3.org/1999/XMLSchema-instance" + Quote + @"";
            validRequest = validRequest + @" xmlns:SOAP-ENC=" + Quote + @"http://schemas.xmlsoap.org/soap/encoding/" + Quote + @"";
            validRequest = validRequest + @" xmlns:SOAP-ENV=" + Quote + @"http://schemas.xmlsoap.org/soap/envelope/" + Quote + @"";
            validRequest = validRequest + @" xmlns:xsd=" + Quote + @"http://www.w3.org/1999/XMLSchema" + Quote + @"";
            // The ">" after encodingStyle closes the Envelope start tag so that the Header can
            // follow directly.
            validRequest = validRequest + @" SOAP-ENV:encodingStyle=" + Quote + @"http://schemas.xmlsoap.org/soap/encoding/" + Quote + @">";

            return validRequest;
        }

        private string mRequestEnd()
        {
            // Closes the Envelope opened in mRequestStart.
            return "</SOAP-ENV:Envelope>";
        }

        private string mRequestHeader()
        {
            var validRequest = "";
            validRequest += @"<SOAP-ENV:Header>";
            // Flat triples of element name, xsi type and value; the loop steps by three, so the
            // length must stay a multiple of three.
            string[] hdrs = {
                @"Accept-Encoding", @"xsd:string", Decoding,
                @"worksite", @"xsd:string", Worksite,
                @"user", @"xsd:string", System.Security.SecurityElement.Escape(UserID),
                @"password", @"xsd:string", System.Security.SecurityElement.Escape(Password),
                @"MAC_address", @"xsd:string", MacAddress,
                 @"computerName", @"xsd:string", MachineName,
                @"OSVersion", @"xsd:string", OperatingSystem,
                @"version", @"xsd:string", QuatetroVersion,
                  @"WebservicesVersion", @"xsd:string", WebserviceVersion
            };

            // The 27 entries give 9 header elements, with n taking the values 0, 3, 6 and so on up
            // to 24.
            for (var n = 0; n < hdrs.Length; n += 3)
            {
                // For n = 3 this emits <worksite xsi:type="xsd:string">, then the value, then
                // </worksite>.
                validRequest = validRequest + "<" + hdrs[n] + @" xsi:type=" + Quote + hdrs[n + 1] + Quote + ">";
                // Values other than user and password are inserted unescaped, so any markup
                // characters must already be escaped by the caller.
                validRequest = validRequest + ("" + hdrs[n + 2] + "");
                validRequest = validRequest + "</" + hdrs[n] + ">";
            }

            // Closes the Header before mRequestBody adds the Body.
            validRequest += @"</SOAP-ENV:Header>";

            return validRequest;
        }

        private string mRequestBody()
        {
            var validRequest = "";
            validRequest = validRequest + @"<SOAP-ENV:Body>";
            // WebserviceHandle is the raw body XML and must be set before BuildSoapXML; null
            // yields an empty Body.
            validRequest = validRequest + WebserviceHandle;
            // The body text is inserted without validation, so it has to be well-formed XML for
            // the envelope to parse.
            validRequest = validRequest + @"</SOAP-ENV:Body>";

            return validRequest;
        }
    }
}
