/*
 * Holds a student's answers, read from Answer items under an Answers element.
 */
using System.Xml.Serialization;

namespace BriraTix.Reports.Model
{
    public class AssessmentResult
    {
        [XmlArray("Answers"), XmlArrayItem("Answer")]
        public Answer[] Answers { get; set; }
    }
}
