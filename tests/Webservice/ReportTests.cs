/*
 * Builds three archive files in a temp QUATETRO_ARCHIVE folder: two valid training records and one
 * file that is not a record. It then runs the serializer and Excel writer over January 2024 into a
 * copy of the shipped roster template. The workbook is read back with NPOI to check the header
 * text, the row cells and the table range.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Alchemy.Player.Infrastructure.Dapper;
using BriraTix.Reports.Module;
using BriraTix.Tests.Core;
using BriraTix.Tests.Libs;
using BriraTix.XmlLinq.Model;
using NPOI.XSSF.UserModel;
using Xunit;

namespace BriraTix.Tests.Webservice
{
    /// <summary>The roster report: archived training records of a date range written into the shipped template.</summary>
    public class ReportTests
    {
        /// <summary>
        /// Every record has one graded question whose key is "A", so a student answering A scores
        /// 100% and one answering B scores 0%.
        /// </summary>
        private static string Record(string startTime, params (string Id, string First, string Last, string Answer)[] students) =>
            "<TrainingRecord><QuatetroModule><Name>Forklift Safety</Name><CourseCode>UABC</CourseCode></QuatetroModule>" +
            $"<Language>en-US</Language><StartTime>{startTime}</StartTime><EndTime>{startTime}</EndTime>" +
            "<Facilitator><FirstName>Ann</FirstName><LastName>Lee</LastName></Facilitator>" +
            "<Assessments><Assessment><Questions><Question id=\"1\" answer=\"A\" graded=\"true\" /></Questions></Assessment></Assessments>" +
            string.Concat(students.Select(s => $"<Student><UniqueID>{s.Id}</UniqueID><FirstName>{s.First}</FirstName><LastName>{s.Last}</LastName>" +
                $"<AssessmentResults><AssessmentResult><Answers><Answer question=\"1\">{s.Answer}</Answer></Answers></AssessmentResult></AssessmentResults></Student>")) +
            "</TrainingRecord>";

        [Fact]
        public void Roster_of_the_date_range_is_written_into_the_template_and_reads_back_in_excel_form()
        {
            using var temp = new TempFolder();
            temp.Write("QUATETRO_ARCHIVE/ARas20240105093000.xml", Record("2024-01-05 09:30:00", ("E1", "Bo", "Ng", "A"), ("E2", "Cy", "Ho", "B")));
            // An unreadable file in the folder leaves the report unchanged rather than failing it.
            temp.Write("QUATETRO_ARCHIVE/ARas20240110120000.xml", "not a record");
            // Dated March, so it falls outside the January range and gives no row.
            temp.Write("QUATETRO_ARCHIVE/ARas20240301100000.xml", Record("2024-03-01 10:00:00", ("E3", "Di", "Ma", "A")));
            // The module's registrations (IXmlDataFileSerializer, IExcelWriter) cannot be loaded here:
            // its view models hold WPF values. The classes it registers are made as it makes them.
            IXmlDataFileSerializer serializer = new XmlDataFileSerializer(new XmlLinqIO(new RecordingLogger(), new DisabledDataEncryptionService()));
            IExcelWriter writer = new ExcelWriter();
            var report = temp.Combine("report.xlsx");
            // The template is copied so the shipped file is never written.
            File.Copy(Path.Combine(AppContext.BaseDirectory, "lib", "out", "Quatetro", "media", "locale", "en-US", "Alchemy_Player_Reports_2020.xlsx"), report);

            serializer.XmlDirectory = temp.Combine("QUATETRO_ARCHIVE");
            writer.Locale = "en-US";
            writer.WriteTo(report, serializer.CreateExcelRows(new DateTime(2024, 1, 1), new DateTime(2024, 1, 31)), new DateTime(2024, 1, 1), new DateTime(2024, 1, 31));

            using var file = File.OpenRead(report);
            var workbook = new XSSFWorkbook(file);
            var sheet = workbook.GetSheet("Roster");
            string Cell(int row, int column) => sheet.GetRow(row)?.GetCell(column)?.StringCellValue;
            // Rows and columns are zero-based: row 1 holds the range caption and student rows
            // start at row 3.
            Assert.Equal("Showing roster from: 1/1/2024 - 1/31/2024", Cell(1, 0));
            // StartTime and EndTime are equal in the record, so both columns hold the same "g"
            // (general short date and time) value in en-US.
            var session = new DateTime(2024, 1, 5, 9, 30, 0).ToString("g", new CultureInfo("en-US"));
            Assert.Equal(new[] { "Forklift Safety", "UABC", "Ann Lee", session, session, "en-US", "E1", "Bo", "Ng", "100%" },
                Enumerable.Range(0, 10).Select(c => Cell(3, c)).ToArray());
            Assert.Equal(new[] { "E2", "0%" }, new[] { Cell(4, 6), Cell(4, 9) });
            Assert.Null(sheet.GetRow(5));
            // The table spans header row 3 and the two student rows 4 and 5.
            Assert.Equal("A3:J5", workbook.GetTable("Table1").GetCTTable().@ref);
        }
    }
}
