/*
 * Root object of a training XML file: raw session times, language, module, facilitator, students
 * and assessment definitions.
 */
using System;
using System.Xml.Serialization;

namespace BriraTix.Reports.Model
{
    [XmlRoot]
    public class TrainingRecord
    {
        [XmlElement("StartTime")]
        public string StartTimeRaw { get; set; }

        /// <summary>
        /// Parsed with the current culture on every access; throws FormatException if the raw text
        /// is not a date and ArgumentNullException if it is missing.
        /// </summary>
        [XmlIgnore]
        public DateTime StartTime => DateTime.Parse(StartTimeRaw);

        [XmlElement("EndTime")]
        public string EndTimeRaw { get; set; }

        [XmlIgnore]
        public DateTime EndTime => DateTime.Parse(EndTimeRaw);

        [XmlElement("Language")]
        public string Language { get; set; }

        [XmlElement("QuatetroModule")]
        public QuatetroModule QuatetroModule { get; set; }

        [XmlElement("Facilitator")]
        public Facilitator Facilitator { get; set; }

        /// <summary>
        /// XmlElement on an array means repeated Student elements sit directly under the root, with
        /// no wrapper element.
        /// </summary>
        [XmlElement("Student")]
        public Student[] Students { get; set; }

        [XmlArray("Assessments"), XmlArrayItem("Assessment")]
        public Assessment[] Assessments { get; set; }
    }
}
