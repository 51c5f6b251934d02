/*
 * Holds a record's sections as LINQ to XML elements, with students as a list that can hold several
 * elements. Plain string and int fields carry the language, locale, mode and timing.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace BriraTix.Core.Interface
{
    /// <summary>
    /// The parts of one training record before it is written.
    /// </summary>
    public interface ITrainingRecord
    {
        string DateTimeStamp { get; set; }
        IList<XElement> StudentInfo { get; set; }
        XElement PlayerInfo { get; set; }
        XElement CourseInfo { get; set; }
        XElement QuestionInfo { get; set; }
        XElement FacilitatorInfo { get; set; }
        string Language { get; set; }
        string SubtitlesLanguage { get; set; }
        string Locale { get; set; }
        string Worksite { get; set; }
        string Playmode { get; set; }
        int RemoteType { get; set; }
        /// <summary>
        /// StartTime and EndTime are strings rather than DateTime values, so their format is set by
        /// whoever fills them.
        /// </summary>
        string StartTime { get; set; }
        string EndTime { get; set; }
    }
}
