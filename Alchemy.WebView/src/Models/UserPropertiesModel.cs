/*
 * A user's remote id and battery level, plus a non-nullable active flag.
 */
namespace Alchemy.WebView.Models;

public class UserPropertiesModel
{
    public string RemoteId { get; set; }

    public string BatteryLevel { get; set; }

    public bool Active { get; set; }
}
