/*
 * One test of a course, linked by CourseID, holding its type, passing mark, answer time and
 * associations as strings, with its questions in a HashSet the constructor creates empty.
 */
using System.Collections.Generic;

namespace Alchemy.Player.Domain
{
    public class Test
    {
        public Test()
        {
            Questiontexts = new HashSet<Questiontext>();
        }

        public string TestID { get; set; }
        public string Type { get; set; }
        public string Passing { get; set; }
        public string CourseID { get; set; }
        public string AnswerTime { get; set; }
        public string Associations { get; set; }

        public virtual ICollection<Questiontext> Questiontexts { get; set; }

        public virtual Course Course { get; set; }
    }
}
