/*
 * Holds a student's identity, worksite and ten barcode id slots, with an optional Facilitator
 * record and group memberships. The default constructor starts IsInGroup as an empty HashSet, and
 * the copy constructor copies every listed field from another Student.
 */
using System.Collections.Generic;

namespace Alchemy.Player.Domain
{
    public class Student
    {
        public Student()
        {
            IsInGroup = new HashSet<IsInGroup>();
        }

        /// <summary>
        /// other must not be null, since its members are read directly. Scalar fields are copied by
        /// value, but Facilitator and IsInGroup are copied as references, so the copy and the
        /// original share the same Facilitator object and the same membership collection; adding to
        /// one's IsInGroup changes both.
        /// </summary>
        public Student(Student other)
        {
            StudentID = other.StudentID;
            StudentNumber = other.StudentNumber;
            LastName = other.LastName;
            FirstName = other.FirstName;
            New = other.New;
            Worksite = other.Worksite;
            BarcodeID1 = other.BarcodeID1;
            BarcodeID2 = other.BarcodeID2;
            BarcodeID3 = other.BarcodeID3;
            BarcodeID4 = other.BarcodeID4;
            BarcodeID5 = other.BarcodeID5;
            BarcodeID6 = other.BarcodeID6;
            BarcodeID7 = other.BarcodeID7;
            BarcodeID8 = other.BarcodeID8;
            BarcodeID9 = other.BarcodeID9;
            BarcodeID10 = other.BarcodeID10;
            Facilitator = other.Facilitator;
            IsInGroup = other.IsInGroup;
        }

        public long StudentID { get; set; }
        public string StudentNumber { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public long? New { get; set; }
        public string Worksite { get; set; }
        public string BarcodeID1 { get; set; }
        public string BarcodeID2 { get; set; }
        public string BarcodeID3 { get; set; }
        public string BarcodeID4 { get; set; }
        public string BarcodeID5 { get; set; }
        public string BarcodeID6 { get; set; }
        public string BarcodeID7 { get; set; }
        public string BarcodeID8 { get; set; }
        public string BarcodeID9 { get; set; }
        public string BarcodeID10 { get; set; }

        /// <summary>
        /// Annotated as nullable, so code reading it should allow a null value.
        /// </summary>
        public virtual Facilitator? Facilitator { get; set; }

        public virtual ICollection<IsInGroup> IsInGroup { get; set; }
    }
}
