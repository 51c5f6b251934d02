/*
 * Aggregates a course report: identity fields, passing percentage, question groups and per-user
 * results.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Alchemy.WebView.Models;

public class CourseReportModel
{
    public string CourseId { get; set; }

    public string CourseName { get; set; }

    public string CourseVersion { get; set; }

    public string CourseDate { get; set; }

    public string CourseAuthor { get; set; }

    public int PassingPercentage { get; set; }

    public List<ReportQuestionGroupModel> ReportQuestionGroups { get; set; }

    public List<UserModel> Users { get; set; }

    /// <summary>
    /// Serializes the whole object graph with Json.NET default settings, so property names appear
    /// as declared and null values are written out.
    /// </summary>
    public string Serialize() => JsonConvert.SerializeObject(this);
}
