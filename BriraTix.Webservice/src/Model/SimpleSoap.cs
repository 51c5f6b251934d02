/*
 * Holds a SOAP service's connection and identity settings, and builds and sends requests over
 * HTTP. BuildSoapXML joins four pieces in order: the envelope's opening tag, a header of identity
 * fields, a body holding WebserviceHandle, and the closing tag. PostSoap posts a string as
 * text/plain, adding an X-Auth-Token header when a token is set and a proxy through TestProxy. It
 * returns the trimmed response body, or text starting "ERROR:" instead of throwing. The properties
 * have to be filled before either method is called.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Input;
using System.Windows;
using BriraTix.Core.Interface;

namespace BriraTix.Webservice.Model
{
    public class SimpleSoap : ISimpleSoap
    {
        /// <summary>
        /// Wraps the xsi:type attribute values in the header elements.
        /// </summary>
        private const string Quote = "\"";

        public string WebserviceHandle { get; set; }
        public string Protocol => "https";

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


        /// <summary>
        /// Used for logging, and the config is read for the "//startup//debug" flag at each timed
        /// step of PostSoap.
        /// </summary>
        private readonly ICustomLogger _customLogger;
        private readonly IQuatetroConfig _quatetroConfig;

        public SimpleSoap(ICustomLogger tempLogger, IQuatetroConfig quatetroConfig)
        {
            _customLogger = tempLogger;
            _quatetroConfig = quatetroConfig;

        }

        /// <summary>
        /// The timeout is in seconds and is multiplied by 1000 for HttpWebRequest, so 30 gives
        /// 30000 ms. Errors are caught, and since the result is trimmed a failure returns
        /// "ERROR:\n" followed by the message, without the trailing newline.
        /// </summary>
        public string PostSoap(string url, string data, int timeout)
        {
            string result = "";
 
            try
            {
                var dataBuffer = Encoding.UTF8.GetBytes(data);

                var webRequest = (HttpWebRequest)WebRequest.Create(url);

            
                // Sends the current Windows user's credentials if the server asks for
                // authentication.
                webRequest.UseDefaultCredentials = true;

                if (!string.IsNullOrEmpty(QuatetroRoleToken))
                {
                    webRequest.Headers.Add("X-Auth-Token", QuatetroRoleToken);
                }

                Stopwatch watch = null;
                // The stopwatch is only created when the debug value is "YES" in any case, so the
                // later null checks log timings only in debug mode.
                if (_quatetroConfig.getConfigValue("//startup//debug").Equals("YES", StringComparison.OrdinalIgnoreCase))
                {
                    _customLogger.Log("Before TestProxy();", Category.Debug, Priority.Low);
                    watch = new Stopwatch();
                    watch.Start();
                }

                // Runs before the request is sent, since the proxy cannot be assigned after the
                // connection is opened.
                TestProxy(webRequest);
                
                if (watch != null)
                {
                    watch.Stop();
                    _customLogger.Log(string.Format("After TestProxy(); : {0} ms", watch.ElapsedMilliseconds), Category.Debug, Priority.Low);
                }

                //  Setup Request
                webRequest.Method = "POST";
                webRequest.ContentType = "text/plain";
                // Counts UTF-8 bytes, not characters, so "é" adds 2 to the length.
                webRequest.ContentLength = dataBuffer.Length;
                webRequest.Timeout = timeout * 1000;

                //  Write to stream
                if (_quatetroConfig.getConfigValue("//startup//debug").Equals("YES", StringComparison.OrdinalIgnoreCase))
                {
                    _customLogger.Log("Before GetRequestStream();", Category.Debug, Priority.Low);
                    watch = new Stopwatch();
                    watch.Start();
                }

                // Opens the connection, and the stream has to be written and closed before
                // GetResponse is called.
                Stream stream = webRequest.GetRequestStream();
                
                if (watch != null)
                {
                    watch.Stop();
                    _customLogger.Log(string.Format("After GetRequestStream(); : {0} ms", watch.ElapsedMilliseconds), Category.Debug, Priority.Low);
                }
                
                stream.Write(dataBuffer, 0, dataBuffer.Length);
                stream.Close();

                //  Read Response
                if (_quatetroConfig.getConfigValue("//startup//debug").Equals("YES", StringComparison.OrdinalIgnoreCase))
                {
                    _customLogger.Log("Before GetResponse();", Category.Debug, Priority.Low);
                    watch = new Stopwatch();
                    watch.Start();
                }

                var response = (HttpWebResponse)webRequest.GetResponse();
                // The check is case-sensitive and only looks for a substring, so "text/xml;
                // charset=utf-8" passes. Any other type yields "ERROR:\nInvalid Content Type" once
                // trimmed.
                if (response.ContentType.Contains("text/xml"))
                {
                    if (watch != null)
                    {
                        watch.Stop();
                        _customLogger.Log(string.Format("After GetResponse()(); : {0} ms", watch.ElapsedMilliseconds), Category.Debug, Priority.Low);
                    }

                    if (_quatetroConfig.getConfigValue("//startup//debug").Equals("YES", StringComparison.OrdinalIgnoreCase))
                    {
                        _customLogger.Log("Before GetResponseStream();", Category.Debug, Priority.Low);
                        watch = new Stopwatch();
                        watch.Start();
                    }

						var responseStream = response.GetResponseStream();

						if (watch != null)
						{
							watch.Stop();
							_customLogger.Log(string.Format("After GetResponseStream()(); : {0} ms", watch.ElapsedMilliseconds), Category.Debug, Priority.Low);
						}

						// A null stream leaves the result as an empty string.
						if (responseStream != null)
                    {
                        using (var sr = new StreamReader(responseStream))
                        {
                            result = sr.ReadToEnd();
                        }
                    }   
                }
                else
                {
                    result = "ERROR:\nInvalid Content Type\n";
                    _customLogger.Log(string.Format("Invalid content type returned. Content Type: {0}",response.ContentType), Category.Debug, Priority.Medium);
                }
                response.Close();
            }
            catch (WebException we)
            {
                // HTTP error statuses, timeouts and connection failures raised by GetResponse or
                // GetRequestStream end up here.
                result = "ERROR:\n" + we.Message + "\n";
                _customLogger.LogException(we);
            }
            catch (Exception e)
            {
                result = "ERROR:\n" + e.Message + "\n";
                _customLogger.LogException(e);
            }//  end try-catch

            return result.Trim();

        }//  postSoap()    

        public void TestProxy(HttpWebRequest myWebRequest)
        {
            WebProxy myProxy = new WebProxy();
            //  create the address for the proxy from the address and port in the
            //  site object, such as: "http://proxy:80/"
            string proxyPath = "http://" + Proxy + ":" + ProxyPort;
            try
            {
                // A null Proxy throws here, and the catch logs the exception.
                if (Proxy.Length <= 0)
                    return;
                // A port that is not numeric makes the Uri constructor throw, and the catch logs
                // it.
                Uri newUri = new Uri(proxyPath);

                //  Associate the newUri object to 'myProxy' object so that new myProxy settings can be set.
                myProxy.Address = newUri;

                //  Create a NetworkCredential object and associate it with the
                //  Proxy property of request object.
                myProxy.Credentials = new NetworkCredential(ProxyUserID, ProxyPassword);
                myWebRequest.Proxy = myProxy;


            }//  end try
            catch (Exception exp)
            {
                _customLogger.LogException(exp);
            }//  end catch
        }//  testProxy()


        /// <summary>
        /// The order of calls matters because mRequestStart leaves the Envelope open and
        /// mRequestEnd closes it. Msgs is reset to empty on every build.
        /// </summary>
        public string BuildSoapXML()
        {
            Msgs = "";
            string result = "";

            result += mRequestStart();
            result += mRequestHeader();
            result += mRequestBody();
            result += mRequestEnd();

            return result;
        }//  BuildSoapXML()

        /// <summary>
        /// Asks WMI for the network adapter configurations and returns the MacAddress of the first
        /// one whose IPEnabled is true. It returns an empty string if there is no such adapter or
        /// the query fails.
        /// </summary>
        public string GetMACAddress()
        {
            string macAddress = string.Empty;

            try
            {
                ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection moc = mc.GetInstances();

                foreach (ManagementObject mo in moc)
                {
                    // The loop keeps going after a match only so that every ManagementObject is
                    // disposed.
                    if (macAddress == string.Empty)
                    {
                        if ((bool)mo["IPEnabled"] == true)
                            macAddress = mo["MacAddress"].ToString();
                    }
                    mo.Dispose();
                }
            }
            catch
            {
                macAddress = "";
            }

            return macAddress;
        }


        /// <summary>
        /// Writes the XML declaration and the Envelope opening tag with its namespace and
        /// encodingStyle declarations.
        /// </summary>
        private string mRequestStart()
        {
            string result = "";
            result += "<?xml version=\"1.0\" encoding=\"UTF-8\"?>";
            result += "<SOAP-ENV:Envelope";
            result += " xmlns:xsi=\"http://www.w3.org/1999/XMLSchema-instance\"";
            result += " xmlns:SOAP-ENC=\"http://schemas.xmlsoap.org/soap/encoding/\"";
            result += " xmlns:SOAP-ENV=\"http://schemas.xmlsoap.org/soap/envelope/\"";
            result += " xmlns:xsd=\"http://www.w3.org/1999/XMLSchema\"";
            result += " SOAP-ENV:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\">";
            return result;
        }//  mRequestStart()

        private string mRequestEnd()
        {
            return "</SOAP-ENV:Envelope>";
        }//  mRequestEnd()

        /// <summary>
        /// Header values other than user and password are inserted without escaping, so each must
        /// already be XML-safe, as Worksite is.
        /// </summary>
        private string mRequestHeader()
        {
            //returnds STRING
            string result = "";
            result += "<SOAP-ENV:Header>";

            //fixed for the player.
            if (QuatetroVersion.Contains("Player"))
            {
                // Changes the property itself, so "Player 5.2" becomes "5.2" for this build and
                // for all later ones.
                QuatetroVersion = QuatetroVersion.Replace("Player", "").Trim();
            }

            // Each row is the element name, its xsi:type and its value, and only user and password
            // are escaped here.
            string[,] nParm ={
                        {"Accept-Encoding","xsd:string",Decoding},
                        {"worksite","xsd:string",Worksite},
                        {"user","xsd:string",System.Security.SecurityElement.Escape(UserID)},
                        {"password","xsd:string",System.Security.SecurityElement.Escape(Password)},
                        {"MAC_address","xsd:string",MacAddress},
                        {"computerName","xsd:string",MachineName},
                        {"OSVersion","xsd:string",OperatingSystem},
                        {"version","xsd:string",QuatetroVersion},
                        {"WebservicesVersion","xsd:string",WebserviceVersion}
                    };

            // Length counts every cell, so 27 cells divided by 3 gives the 9 rows.
            for (int i = 0; i < (nParm.Length / 3); i++)
            {
                // A row produces, for example, <worksite xsi:type="xsd:string">value</worksite>.
                result += "<" + nParm[i, 0] + " xsi:type=" + Quote + nParm[i, 1] + Quote + ">";
                result += nParm[i, 2];
                result += "</" + nParm[i, 0] + ">";
            }//  for
            result += "</SOAP-ENV:Header>";

            return result;
        }//  mRequestHeader()

        private string mRequestBody()
        {
            //return STRING with xml of Request
            string result = "";
            // WebserviceHandle goes into the body verbatim, so it must already be well-formed XML
            // content.
            result += "<SOAP-ENV:Body>" + WebserviceHandle + "</SOAP-ENV:Body>";
            return result;
        }//  mRequestBody()

    }
}
