using BriraTix.Reports.Model;

namespace BriraTix.Reports.Module;

/// <summary>
///     Defines a service that knows how to write course data into an existing output Excel file.
/// </summary>
public interface IExcelWriter
{
    /// <summary>
    ///     Writes the passed <paramref name="rows"/> into an existing roster sheet located at the specified <paramref name="path"/>.
    /// </summary>
    /// <param name="path">Path to the input/output file.</param>
    /// <param name="rows">Array of rows to write to the output file.</param>
    /// <param name="startDate">Start of the query date range. Only used for subtitle text in roster sheet.</param>
    /// <param name="endDate">End of the query date range. Only used for subtitle text in roster sheet.</param>
    void WriteTo(string path, IEnumerable<ExcelRow> rows, DateTime startDate, DateTime endDate);
}
