/*
 * Exposes a settable XmlDocument and file name, string value lookup, and a ConfigFileChanged
 * event.
 */
using System.Xml;


namespace Alchemy.Player.UpdaterService.Application.Interfaces;

public interface IQuatetroConfig
{
    XmlDocument Doc { get; set; }
    string XmlFileName { get; set; }
    string GetConfigValue(string strToFind);
    event EventHandler ConfigFileChanged;
}
