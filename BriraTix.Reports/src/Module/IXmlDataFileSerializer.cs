/*
 * Row serializer that also exposes a settable XmlDirectory string.
 */
namespace BriraTix.Reports.Module
{
    public interface IXmlDataFileSerializer : IDataSerializer
    {
        string XmlDirectory { get; set; }
    }
}
