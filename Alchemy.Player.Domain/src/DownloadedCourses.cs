/*
 * Plain record of a downloaded course; IsCompanySpecific is an int here rather than a long?.
 */
namespace Alchemy.Player.Domain
{
    public class DownloadedCourses
    {
        public string CourseID { get; set; }
        public string Name { get; set; }

        public int IsCompanySpecific { get; set; }
        public string Type { get; set; }
    }
}
