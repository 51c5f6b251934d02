/*
 * Holds one list of strings for each of fourteen areas, from admins and categories through
 * transcripts and users. A list the source leaves null differs from an empty one, so check both
 * before looking up a value.
 */
using static System.Runtime.InteropServices.JavaScript.JSType;

namespace Alchemy.RestApi.Interfaces
{
    public interface IPowers
    {
        List<string> admins { get; set; }
        List<string> categories { get; set; }
        List<string> courses { get; set; }
        List<string> enrollments { get; set; }
        List<string> evaluations { get; set; }
        List<string> groups { get; set; }
        List<string> learning_plans { get; set; }
        List<string> observations { get; set; }
        List<string> reports { get; set; }
        List<string> advanced_reporting { get; set; }
        List<string> system { get; set; }
        List<string> tests { get; set; }
        List<string> transcripts { get; set; }
        List<string> users { get; set; }

    }
}
