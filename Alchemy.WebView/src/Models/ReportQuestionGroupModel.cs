/*
 * One question group in a course report: its id, type, graded flag and report questions.
 */
using System;
using System.Collections.Generic;

namespace Alchemy.WebView.Models;

public class ReportQuestionGroupModel
{
    public bool Graded { get; set; }

    public string QuestionGroupId { get; set; }

    public List<ReportQuestionModel> ReportQuestions { get; set; }

    public string Type { get; set; }
}
