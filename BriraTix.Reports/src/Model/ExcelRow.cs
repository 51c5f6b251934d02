/*
 * Flat report row carrying course, facilitator, session times, language, learner identity and
 * score; IDataSerializer produces these rows and IExcelWriter writes them.
 */
using System;

namespace BriraTix.Reports.Model
{
    public class ExcelRow
    {
        public string CourseName { get; set; }

        public string CourseCode { get; set; }

        public string Facilitator { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public string Language { get; set; }

        public string UserID { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        /// <summary>
        /// Nullable, so a row can carry no score at all.
        /// </summary>
        public double? Score { get; set; }
    }
}
