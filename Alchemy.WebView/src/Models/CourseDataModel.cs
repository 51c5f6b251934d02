/*
 * Describes a whole course: identity and locale, version and tooling metadata, duration, passing
 * percentage, a competency list and its groups, each of which holds slides.
 */
using System;
using System.Collections.Generic;

namespace Alchemy.WebView.Models;

public class CourseDataModel
{
    public string CourseParserVersion { get; set; }

    public string Code { get; set; }

    public string Name { get; set; }

    public string Locale { get; set; }

    public string Version { get; set; }

    public DateTime Date { get; set; }

    public string Author { get; set; }

    public bool Editable { get; set; }

    public string ToolsName { get; set; }

    public string ToolsVersion { get; set; }

    public string MinContentPlayerVersion { get; set; }

    public int Duration { get; set; }

    public string Description { get; set; }

    /// <summary>
    /// Held as a double here, whereas CourseReportModel and StartCourseArgsModel carry the passing
    /// percentage as an int.
    /// </summary>
    public double PassingPercentage { get; set; }

    public List<string> Competencies { get; set; }

    public List<GroupModel> Groups { get; set; }
}
