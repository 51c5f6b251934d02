/*
 * One test question, tied to its Test by TestID and numbered by QuestionNumber, with its Answers
 * in a HashSet the constructor creates empty. Graded and Correct are plain strings.
 */
using System.Collections.Generic;

namespace Alchemy.Player.Domain
{
    public class Questiontext
    {
        public Questiontext()
        {
            Answers = new HashSet<Answer>();
        }

        public string Graded { get; set; }
        public string QuestionID { get; set; }
        public string TestID { get; set; }
        public string QuestionType { get; set; }
        public long? QuestionNumber { get; set; }
        public string Question { get; set; }
        public string Correct { get; set; }

        public virtual ICollection<Answer> Answers { get; set; }

        public virtual Test Test { get; set; }
    }
}
