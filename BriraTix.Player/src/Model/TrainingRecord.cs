/*
 * Holds one training record as data only: course, question, player, facilitator and per-student
 * details as XML elements, plus language, locale, worksite, play mode, remote type and times. It
 * has no logic of its own.
 */
using BriraTix.Core;
using BriraTix.Core.Interface;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Xml.Linq;

namespace BriraTix.Player.Model;

public class TrainingRecord : ITrainingRecord
{
    public string DateTimeStamp { get; set; }
    public IList<XElement> StudentInfo { get; set; }
    public XElement PlayerInfo { get; set; }
    public XElement CourseInfo { get; set; }
    public XElement QuestionInfo { get; set; }
    public string Language { get; set; }
    public string SubtitlesLanguage { get; set; }
    public string Locale { get; set; }
    public string Worksite { get; set; }
    public string Playmode { get; set; }
    public int RemoteType { get; set; }
    public string StartTime { get; set; }
    public string EndTime { get; set; }
    public XElement FacilitatorInfo { get; set; }
}
