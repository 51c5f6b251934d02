using System.Text.RegularExpressions;
using BriraTix.Core.Interface;

namespace BriraTix.Core.Service;

public class UpdateMetadataService : IUpdateMetadataService
{
  public const string PLAYER_AUTO_UPDATE_URL = "PLAYER_AUTO_UPDATE_URL";
  public const string REST_URL_PATH = @"//webservices//rest_url";
  private static readonly Regex RgxStripPlayerFromEnd = new Regex("/Player/?$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
  private readonly IRestService _restService;
  private readonly IQuatetroConfig _quatetroConfig;

  public UpdateMetadataService(IRestService restService, IQuatetroConfig quatetroConfig)
  {
    _restService = restService;
    _quatetroConfig = quatetroConfig;
  }

  private string RestUri => _quatetroConfig.getConfigValue(REST_URL_PATH);

  private string GetTunable(string tunableName)
  {
    // A failed client setup yields null, which GetBaseUrl then returns unchanged.
    if (!_restService.CreateClient(RestUri))
    {
      return null;
    }

    return _restService.GetTunable(tunableName);
  }

  public string GetBaseUrl()
  {
    var urlForPlayer = GetTunable(PLAYER_AUTO_UPDATE_URL);
    // Null, empty or non-https values all give null.
    if (string.IsNullOrEmpty(urlForPlayer) || !urlForPlayer.StartsWith("https://", System.StringComparison.OrdinalIgnoreCase))
    {
      return null;
    }

    return RgxStripPlayerFromEnd.Replace(urlForPlayer, "");
  }
}
