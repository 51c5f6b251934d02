/*
 * Module name and course code, read from child elements of the record.
 */
using System.Xml.Serialization;

namespace BriraTix.Reports.Model
{
    public class QuatetroModule
    {
        [XmlElement("Name")]
        public string Name { get; set; }

        [XmlElement("CourseCode")]
        public string CourseCode { get; set; }
    }
}
