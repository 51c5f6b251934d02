using System.Collections.Generic;
using System.ComponentModel;

namespace BriraTix.Webservice.Model
{
    /// <summary>
    /// Plain data holder for one polled command; every value except Parms is kept as a string,
    /// including the timestamp.
    /// </summary>
    public class PollCommand
    {
        //Worksite ID
        public string ID { get; set; }

        //LMS to execute       
        public string Command { get; set; }

        //Parms of LMS.
        public Dictionary<string,string> Parms { get; set; }

        //Program has been ran or not
        public string Archived { get; set; }

        //Program Description
        public string Description { get; set; }

        //Program Creator
        public string Creator { get; set; }

        //Creation Timestamp
        public string DateCreated { get; set; }


    }
}
