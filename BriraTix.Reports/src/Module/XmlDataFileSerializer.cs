/*
 * Builds report rows from the XML training records in one folder. CreateExcelRows hands each .xml
 * file to ProcessXmlFile, which drops files dated outside the range, deserializes a TrainingRecord
 * and yields one row per student. Each score comes from CalculateScore, which compares the two
 * lookups built for that student. XmlDirectory must be set before rows are requested.
 */
using BriraTix.Core.Interface;
using BriraTix.Reports.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace BriraTix.Reports.Module
{
    public class XmlDataFileSerializer : IXmlDataFileSerializer
    {
        private readonly IXmlLinq _xmlLinq;
        private static readonly Regex PathDateRegex = new Regex(@"^[^0-9]+([0-9]{8}).*$", RegexOptions.Compiled);

        public XmlDataFileSerializer(IXmlLinq xmlLinq)
            => _xmlLinq = xmlLinq;

        public string XmlDirectory { get; set; }

        /// <summary>
        /// The file name must begin with non-digits followed by at least eight digits; the first
        /// eight are read as year, month and day (four, two, two). No match gives null, and digits
        /// that form no valid date make the DateTime constructor throw.
        /// </summary>
        private DateTime? ExtractDate(string path)
        {
            var match = PathDateRegex.Match(Path.GetFileName(path));
            if (!match.Success) return null;
            var extracted = match.Groups[1].Value;
            var year = int.Parse(extracted.Substring(0, 4));
            var month = int.Parse(extracted.Substring(4, 2));
            var day = int.Parse(extracted.Substring(6, 2));
            return new DateTime(year, month, day);
        }

        /// <summary>
        /// Only the first assessment counts, and an absent list gives an empty lookup. Graded
        /// questions are grouped by Major; a question whose Id has a comma is ordered and later
        /// matched by Minor, others by Id.
        /// </summary>
        private Dictionary<string, Question[]> CreateQuestionLookup(TrainingRecord xmlDataFile)
        {
            var assessment = (xmlDataFile.Assessments ?? Enumerable.Empty<Assessment>()).FirstOrDefault();
            if (assessment == null)
                return new Dictionary<string, Question[]>();

            return assessment.Questions
                .Where(x => x.Graded)
                .GroupBy(x => x.Major)
                .OrderBy(x => x.Key)
                .ToDictionary(
                    g => g.Key,
                    g => g.OrderBy(x => x.Id.Contains(",") ? x.Minor : x.Id).ToArray());
        }

        /// <summary>
        /// Uses the same keys as the question lookup, from the first assessment result only. Two
        /// answers with the same key in one group make ToDictionary throw.
        /// </summary>
        private Dictionary<string, Dictionary<string, Answer>> CreateAnswerLookup(Student student)
        {
            var assessmentResult = (student.AssessmentResults ?? Enumerable.Empty<AssessmentResult>()).FirstOrDefault();
            if (assessmentResult == null)
                return new Dictionary<string, Dictionary<string, Answer>>();

            return assessmentResult.Answers
                .GroupBy(x => x.Major)
                .ToDictionary(
                    g => g.Key,
                    g => g.ToDictionary(
                        x => x.Question.Contains(",") ? x.Minor: x.Question,
                        x => x));
        }

        private double? CalculateScore(TrainingRecord xmlDataFile, Student student)
        {
            var questions = CreateQuestionLookup(xmlDataFile);
            // No graded questions gives every student 1; questions but no answers gives 0.
            if (questions.Count < 1)
                return 1;

            var answers = CreateAnswerLookup(student);
            if (answers.Count < 1)
                return 0;

            var correct = 0;

            foreach (var questionPair in questions)
            {
                if(answers.TryGetValue(questionPair.Key, out var minorAnswers))
                {
                    foreach(var question in questionPair.Value)
                    {
                        if(minorAnswers.TryGetValue(question.Id.Contains(",") ? question.Minor : question.Id, out var answer))
                        {
                            if(answer.Value == question.Answer)
                            {
                                correct++;
                                // A major group counts once as soon as one of its questions is
                                // answered right, so the score is the share of groups: three of
                                // four groups gives 0.75.
                                break;
                            }
                        }
                    }
                }
            }

            return correct / (double)questions.Count;
        }

        private IEnumerable<ExcelRow> ProcessXmlFile(string path, DateTime startDate, DateTime endDate)
        {
            // A file without a date in its name becomes DateTime.MinValue and is kept only if
            // startDate is that day; both bounds are inclusive and compared by day.
            var date = (ExtractDate(path) ?? DateTime.MinValue).Date;
            if (date < startDate.Date || date > endDate.Date)
                yield break;

            TrainingRecord xmlDataFile;

            var xmlDoc = _xmlLinq.LoadXml(path);
            // A file that cannot be read or decrypted gives no rows instead of ending the report.
            if (xmlDoc?.Root == null)
                yield break;
            var mySerializer = new XmlSerializer(typeof(TrainingRecord));
            using (var reader = xmlDoc.Root.CreateReader())
                xmlDataFile = (TrainingRecord)mySerializer.Deserialize(reader);
            if (xmlDataFile.Students == null)
                yield break;

            foreach (var student in xmlDataFile.Students)
            {
                // CalculateScore rebuilds the question lookup for each student.
                var excelRow = new ExcelRow()
                {
                    CourseName = xmlDataFile.QuatetroModule.Name,
                    CourseCode = xmlDataFile.QuatetroModule.CourseCode,
                    Facilitator = $"{xmlDataFile.Facilitator.FirstName} {xmlDataFile.Facilitator.LastName}",
                    StartTime = xmlDataFile.StartTime,
                    EndTime = xmlDataFile.EndTime,
                    Language = xmlDataFile.Language,
                    UserID = student.UniqueID,
                    FirstName = student.FirstName,
                    LastName = student.LastName,
                    Score = CalculateScore(xmlDataFile, student)
                };

                yield return excelRow;
            }
        }

        public IEnumerable<ExcelRow> CreateExcelRows(DateTime startDate, DateTime endDate)
        {
            // Files are listed at once, but ProcessXmlFile is an iterator: no file is read until
            // the rows are enumerated, and each enumeration reads them again.
            return Directory.GetFiles(XmlDirectory, "*.xml")
                .SelectMany(x => ProcessXmlFile(x, startDate, endDate));
        }
    }
}
