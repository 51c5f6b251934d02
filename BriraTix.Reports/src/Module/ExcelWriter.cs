using System.Globalization;
using BriraTix.Reports.Model;
using NPOI.HSSF.Util;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;

namespace BriraTix.Reports.Module;

/// <summary>
///     Writes rows into an existing output Excel file.
/// </summary>
/// <remarks>
///     This relies heavily on there being a defined Excel Table (ListObject) that is at least multiple rows long as this table will be contiguously expanded with this code.
///     This table object is then used to create an autofilter so the table can be easily sorted using filter drop-down boxes.
/// </remarks>
public class ExcelWriter : IExcelWriter
{
    /// <summary>
    /// Zero-based column index for each field; the order must match the template table's header
    /// row.
    /// </summary>
    private static readonly Dictionary<string, int> CellMap = new()
    {
        {"CourseName", 0},
        {"CourseCode", 1},
        {"Facilitator", 2},
        {"StartTime", 3},
        {"EndTime", 4},
        {"Language", 5},
        {"UserID", 6},
        {"FirstName", 7},
        {"LastName", 8},
        {"Score", 9}
    };

    private const string ROSTER_SHEET            = "Roster";
    private const string TABLE_NAME              = "Table1";
    private const string SHOW_ROSTER_MSG         = "Showing roster from: {0:d} - {1:d}";
    private const int    SHOW_ROSTER_ROW         = 1;
    private const int    SHOW_ROSTER_COL         = 0;
    /// <summary>
    /// Zero-based row index 3, which is spreadsheet row 4, the second data row of the table.
    /// </summary>
    private const int    START_ROW = 3;

    public string Locale { get; set; }

    /// <summary>
    ///     Writes the passed <paramref name="rows"/> into an existing roster sheet located at the specified <paramref name="path"/>.
    /// </summary>
    /// <param name="path">Path to the input/output file.</param>
    /// <param name="rows">Array of rows to write to the output file.</param>
    /// <param name="startDate">Start of the query date range. Only used for subtitle text in roster sheet.</param>
    /// <param name="endDate">End of the query date range. Only used for subtitle text in roster sheet.</param>
    public void WriteTo(string path, IEnumerable<ExcelRow> rows, DateTime startDate, DateTime endDate)
    {
        //Open the existing Excel Workbook and access the existing Roster Sheet and the existing Table Object
        XSSFWorkbook wb;
        // FileShare.ReadWrite lets the template be opened even while another process holds it
        // open.
        using (var file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            wb = new XSSFWorkbook(file, false);
        var       sh   = (XSSFSheet)wb.GetSheet(ROSTER_SHEET);

        //Loop over the passed rows and insert the data into the existing Table Object, expanding the area of this Table Object if necessary
        //Note that we start from row 4 ie. the second data row of the Table Object
        var i = START_ROW;
        var isRows = false;
        // The current culture is swapped so that "g" and "{0:d}" format in the configured locale;
        // the finally block restores it even if writing fails.
        var cur = Thread.CurrentThread.CurrentCulture;
        var currentCulture = new CultureInfo(Locale);
        // With zero percent decimals, a score of 0.857 is written as "86 %" or "86%" depending on
        // the locale.
        currentCulture.NumberFormat.PercentDecimalDigits = 0;
        Thread.CurrentThread.CurrentCulture = currentCulture;
        try{
            // The template must already contain this row and cell, or this line throws.
            sh.GetRow(SHOW_ROSTER_ROW).GetCell(SHOW_ROSTER_COL).SetCellValue(string.Format(SHOW_ROSTER_MSG, startDate, endDate));

            foreach (var row in rows)
            {
                isRows = true;
                //Prepare data for insert as required
                var startTime = row.StartTime.ToString("g");
                var endTime   = row.EndTime.ToString("g");
                var score     = row.Score != null ? row.Score.Value.ToString("P", currentCulture.NumberFormat) : string.Empty;

                //Insert data, expanding the area of this Table Object if necessary
                var r = sh.CreateRow(i++);
                r.CreateCell(CellMap["CourseName"]).SetCellValue(row.CourseName);
                r.CreateCell(CellMap["CourseCode"]).SetCellValue(row.CourseCode);
                r.CreateCell(CellMap["Facilitator"]).SetCellValue(row.Facilitator);
                r.CreateCell(CellMap["StartTime"]).SetCellValue(startTime);
                r.CreateCell(CellMap["EndTime"]).SetCellValue(endTime);
                r.CreateCell(CellMap["Language"]).SetCellValue(row.Language);
                r.CreateCell(CellMap["UserID"]).SetCellValue(row.UserID);
                r.CreateCell(CellMap["FirstName"]).SetCellValue(row.FirstName);
                r.CreateCell(CellMap["LastName"]).SetCellValue(row.LastName);
                r.CreateCell(CellMap["Score"]).SetCellValue(score);
            }
        }
        finally{
            Thread.CurrentThread.CurrentCulture = cur;
        }

        // The table area is only changed when at least one row was written; with no rows the
        // template's own area stays as it is.
        if(isRows) {
            //Expand the area of the existing AutoFilter
            var start = new CellReference(START_ROW-1, 0);
            // After the loop, i is one past the last written row. For example, with two rows, rows
            // 3 and 4 are written, i is 5, and the area becomes A3:J5, the columns written.
            var end = new CellReference(i-1, CellMap.Count - 1);
            var range = new AreaReference(start, end);

            wb.GetTable(TABLE_NAME).GetCTTable().@ref = range.FormatAsString();
        }

        //Write the modified file out to the same location as the input file, overwriting existing
        using var outFile = new FileStream(path, FileMode.Create, FileAccess.Write);
        wb.Write(outFile, false);
    }
}
