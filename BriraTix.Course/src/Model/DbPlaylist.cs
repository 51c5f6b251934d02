/*
 * Plain data holder for a playlist entry: id, name, course code, position and whether it shows in
 * self-service.
 */
using BriraTix.Core.Interface;


namespace BriraTix.Course.Model
{
    public class DbPlaylist : IDbPlaylist
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string CourseCode { get; set; }
        public long Order { get; set; }
        public bool IsInSelfService { get; set; }

        public DbPlaylist(){}

        /// <summary>
        /// Sets each property from its argument; ordering goes to Order.
        /// </summary>
        public DbPlaylist(long id, string name, string courseCode, long ordering, bool isSelfService)
        {
            Id = id;
            Name = name;
            CourseCode = courseCode;
            Order = ordering;
            IsInSelfService = isSelfService;
        }
    }
}
