/*
 * Holds one answer option linked by QuestionID to its Questiontext, which lists it back in
 * Answers.
 */
namespace Alchemy.Player.Domain
{
    public class Answer
    {
        public long AnswerID { get; set; }
        public long? Number { get; set; }
        public string QuestionID { get; set; }
        public string TestAnswer { get; set; }

        public virtual Questiontext Question { get; set; }
    }
}
