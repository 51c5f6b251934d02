/*
 * Turns a course report model into per-answer audience response results for display.
 */
using Alchemy.Player.Domain;
using Alchemy.WebView.Models;
using System.Collections.Generic;
using System.Windows.Controls;

namespace BriraTix.Core.Interface;

public interface ICourseQuestionResponses
{
    List<IAudienceResponseResult> GetAudienceResponseResults(CourseReportModel courseReport);
}
