/*
 * Maps one XML answer element: the question attribute plus the element text.
 */
using System.Xml.Serialization;

namespace BriraTix.Reports.Model
{
    public class Answer
    {
        [XmlAttribute("question")]
        public string Question { get; set; }

        [XmlText]
        public string Value { get; set; }

        [XmlIgnore]
        public string Major => this.Question.Split(',')[0];

        /// <summary>
        /// Index 1 throws when Question has no comma, e.g. "3".
        /// </summary>
        [XmlIgnore]
        public string Minor => this.Question.Split(',')[1];
    }
}
