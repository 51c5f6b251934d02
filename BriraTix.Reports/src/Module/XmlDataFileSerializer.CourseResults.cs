using System.Text;
using System.Xml;
using System.Xml.Serialization;
using BriraTix.Core.Interface;
using BriraTix.Reports.Model;

namespace BriraTix.Reports.Module;

/// <summary>
///     Service class that reads in the input XML file and parses it into a data structure.
/// </summary>
public class XmlDataFileSerializer : IXmlDataFileSerializer
{
    /// <summary>
    /// Checks if the courseresults contain any records or if it is empty
    /// </summary>
    /// <param name="courseResults"> courseResults, which we want to make a row of.</param>
    /// <returns> bool, which makes sure the courseResult isn't empty</returns>
    public bool notEmptyCourseResults(CourseResults courseResults)
    {
        // A CourseResults whose Result array is null makes this throw; this method does not treat
        // null as empty.
        if (courseResults.Result.Length >0) return true;
        return false;
    }

    /// <summary>
    ///     Opens an XML file and parses out the required information, returning it as an array of <see cref="ExcelRow" />.
    /// </summary>
    /// <param name="path">Path to the input file.</param>
    /// <returns>Array of <see cref="ExcelRow" />.</returns>
    public IEnumerable<ExcelRow> Deserialize(string path)
    {
        CourseResults[] courses;
        XmlSerializer   s = new XmlSerializer(typeof(CourseResults[]));
        // The input is read as UTF-16; a file in another encoding will not parse.
        using (var r = new StreamReader(path, Encoding.Unicode))
        using (var xr = new SystemTextXMLReader(r))
            courses = (CourseResults[]) s.Deserialize(xr);

        // Joins each result to the course user with the same UserID within the same course. A user
        // listed twice produces duplicate rows, and a result with no matching user produces no
        // row.
        return from c in courses
               where notEmptyCourseResults(c)
               from r in c.Result
               from p in c.CourseUsers
               where c.CourseID == r.CourseID && r.UserID == p.UserID
               select new ExcelRow
               {
                   CourseName = c.CourseName,
                   CourseCode = c.CourseCode,
                   Facilitator = p.CourseFacilitator ? "Yes" : "No",
                   StartTime = r.StartDateTime,
                   EndTime = r.EndDateTime,
                   Language = c.CourseLanguage,
                   UserID = r.UserID,
                   FirstName = r.FirstName,
                   LastName = r.LastName,
                   Score = (float?)r.ScaledScore
               };
    }
}

#region SystemTextXMLReader

/// <summary>
///     Decorator class for <see cref="XmlReader" /> that resolves fixed namespaces for known prefixes.
/// </summary>
internal class SystemTextXMLReader : XmlTextReader
{
    public SystemTextXMLReader(TextReader txtReader) : base(txtReader)
    {
        // DTDs are refused, so an input carrying a DOCTYPE throws instead of being processed.
        DtdProcessing = DtdProcessing.Prohibit;
    }

    /// <summary>
    /// Fixed namespaces are returned for these two prefixes even if the document does not declare
    /// them; any other prefix resolves normally.
    /// </summary>
    public override string? LookupNamespace(string prefix)
    {
        return prefix switch
               {
                   "xsi" => "http://www.w3.org/2001/XMLSchema-instance",
                   "schemaLocation" => "http://elearning.example/schemas/ExternalMarks_v1p0 ./CourseResults.xsd",
                   _ => base.LookupNamespace(prefix)
               };
    }
}

#endregion
