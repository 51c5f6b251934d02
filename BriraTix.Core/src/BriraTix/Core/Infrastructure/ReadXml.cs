using System.Xml.Linq;

namespace BriraTix.Core.Infrastructure;

/// <summary>
/// Provides methods for reading the clicker settings from XML files (WriteXml writes them).
/// </summary>
public class ReadXml
{
    #region Fields

    private const string training_module = "training_module";
    private const string clicker_rfchannel = "clicker_rfchannel";
    private const string clicker_type = "clicker_type";
    #endregion Fields

    /// <summary>
    /// Read the clicker channel (decimal text) from the provided XML file.
    /// </summary>
    /// <param name="location">location location of file in system</param>
    public static string GetChannel(string location)
    {
        return GetTrainingModuleValue(location, clicker_rfchannel);
    }

    /// <summary>
    /// Read the clicker type ("14" for RF remotes) from the provided XML file.
    /// </summary>
    /// <param name="location">location location of file in system</param>
    public static string GetClickerType(string location)
    {
        return GetTrainingModuleValue(location, clicker_type);
    }

    /// <summary>
    /// Throws if the file is missing or is not well-formed XML; null when the value is absent.
    /// </summary>
    private static string GetTrainingModuleValue(string location, string name)
    {
        XDocument itemXMLDoc = XDocument.Load(location);
        return itemXMLDoc.Root?.Element(training_module)?.Element(name)?.Value;
    }
}
