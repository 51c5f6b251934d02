/*
 * Reads server-side tunables through a REST client that CreateClient builds; CreateClient must run
 * before GetTunable. GetTunable first checks connectivity and records the result on the shared
 * config, then asks IRestTunables for the named tunable. It returns the value as text, or null
 * when the tunable or its value is missing. It returns an empty string when offline or when any
 * exception is thrown, and logs both of those cases.
 */
using System;
using System.Net;
using BriraTix.Core.Interface;
using Alchemy.RestApi;
using Alchemy.RestApi.Interfaces;
using RestSharp;

namespace BriraTix.Core.Service;

public class RestService : IRestService
{
  private readonly ICustomLogger _customLogger;
  private readonly INetConnection _netConnection;
  private readonly IRestTunables _restTunables;
  private IRestBase _restBase;
  private IRestClient _restClient;
  private readonly ISimpleSoap _simpleSoap;
  private readonly IQuatetroConfig _quatetroConfig;

  public RestService(IRestTunables restTunables, ISimpleSoap simpleSoap, ICustomLogger customLogger,
    IQuatetroConfig quatetroConfig, INetConnection netConnection)
  {
    _simpleSoap = simpleSoap;
    _customLogger = customLogger;
    _quatetroConfig = quatetroConfig;
    _restTunables = restTunables;
    _netConnection = netConnection;
  }

  public bool CreateClient(string restUrl)
  {
    _restBase = new RestBase("Player");
    // Runs on every call and replaces any earlier client; a false result means client creation
    // returned null.
    _restClient = _restBase.CreateRestClient("https", restUrl, null);

    return _restClient != null;
  }

  public string GetTunable(string tunable)
  {
    try
    {
      var statusFlag = _netConnection.CheckNetConnectivity();
      _quatetroConfig.IsConnectedToInternet = statusFlag;

      if (statusFlag)
      {
        // The status code, description and error response are discarded, so a failed request looks
        // the same as a missing value.
        var tunableValue = GetTunableValue(tunableName: tunable,
          statusCode: out _,
          statusDescription: out _,
          errorResponse: out _);

        return tunableValue?.ToString();
      }
      else
      {
        LogDownloadError($@"Get tunable {tunable} - Failed to detect network connection.");
      }
    }
    catch (Exception e)
    {
      LogDownloadError(e);
    }

    return "";
  }

  private object GetTunableValue(string tunableName,
    out HttpStatusCode statusCode,
    out string statusDescription,
    out IErrorResponse errorResponse)
  {
    _restTunables.GetTunable(_restClient, tunableName, out var tunableObj,
      out statusCode, out statusDescription, out errorResponse);

    return tunableObj?.value?.ToString();
  }
  private void LogDownloadError(string error)
  {
    // Logged under the Info category with High priority, tagged with this type.
    _customLogger.Log(error, Category.Info, Priority.High, GetType());
  }

  private void LogDownloadError(Exception error)
  {
    _customLogger.LogException(error);
  }
}
