/*
 * Links a Student to a facilitator record by StudentID and StudentNumber.
 */
namespace Alchemy.Player.Domain
{
    public class Facilitator
    {
        public int StudentID { get; set; }
        public string StudentNumber { get; set; }


        public virtual Student Student { get; set; }
    }
}
