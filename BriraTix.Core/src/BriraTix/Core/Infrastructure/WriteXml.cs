using System.Xml.Linq;

namespace BriraTix.Core.Infrastructure;

/// <summary>
/// Provides methods for updating XML files.
/// </summary>
public class WriteXml
{
    #region Fields

    private const string training_module = "training_module";
    private const string clicker_rfchannel = "clicker_rfchannel";
    #endregion Fields

    /// <summary>
    /// Write New clicker channel in to the provide XML file.
    /// </summary>
    /// <param name="location">location location of file in system</param>
    /// <param name="newValue">newValue Channel in string format</param>
    public static void WriteChannel(string location, string newValue)
    {
        // Throws if the file is missing or is not well-formed XML, and nothing is written then.
        XDocument itemXMLDoc = XDocument.Load(location);
        // Only the first training_module under the root and its first clicker_rfchannel are used.
        // The chain yields null if either one is absent.
        XElement itemXMLRoot = itemXMLDoc.Root?.Element(training_module);
        XElement itemSearchResult = itemXMLRoot?.Element(clicker_rfchannel);
        if(itemSearchResult is not null)
        {// find channel
            
            itemSearchResult.SetValue(newValue);//set channel value
        }
        // Runs even when no channel was found, so the file is rewritten with unchanged content.
        itemXMLDoc.Save(location);
        
    }
}
