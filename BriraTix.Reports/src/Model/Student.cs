/*
 * Learner identity, completion status and assessment results, read from XML child elements.
 */
using System.Xml.Serialization;

namespace BriraTix.Reports.Model
{
    public class Student
    {
        [XmlElement("UniqueID")]
        public string UniqueID { get; set; }

        [XmlElement("FirstName")]
        public string FirstName { get; set; }

        [XmlElement("LastName")]
        public string LastName { get; set; }

        [XmlElement("CompletionStatus")]
        public string CompletionStatus { get; set; }

        [XmlArray("AssessmentResults"), XmlArrayItem("AssessmentResult")]
        public AssessmentResult[] AssessmentResults { get; set; }

        /// <summary>
        /// XmlIgnore keeps this out of the XML, so it stays zero after deserializing until code
        /// sets it.
        /// </summary>
        [XmlIgnore]
        public decimal PercentageComplete { get; set; }
    }
}
