/*
 * Describes a stored user record with ten barcode IDs, a name, worksite, remote and battery, and
 * enrollment, group and facilitator flags. It also declares the database operations: loading all
 * users or the facilitator, filling a record from a Student, saving from SOAP XML and deleting by
 * id. Duplicates are handled in two calls, because the student numbers that
 * GetDuplicateStudentNumbers returns match the second parameter that
 * RemoveDuplicateUsersFromLocalList takes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Linq;

using Alchemy.Player.Domain;

namespace BriraTix.Core.Interface
{
    public interface IDbUser
    {
        string BarcodeID1 { get; set; }
        string BarcodeID10 { get; set; }
        string BarcodeID2 { get; set; }
        string BarcodeID3 { get; set; }
        string BarcodeID4 { get; set; }
        string BarcodeID5 { get; set; }
        string BarcodeID6 { get; set; }
        string BarcodeID7 { get; set; }
        string BarcodeID8 { get; set; }
        string BarcodeID9 { get; set; }
        string FirstName { get; set; }
        bool IsEnrolled { get; set; }
        string LastName { get; set; }
        bool New { get; set; }
        string Worksite { get; set; }
        string Remote { get; set; }
        string RemoteBattery { get; set; }
        string StudentNumber { get; set; }
        bool UserEnrolled { get; set; }
        bool IsAddedToGroup { get; set; }
        bool UserAddedToGroup { get; set; }
        bool IsFacilitator { get; set; }
        /// <summary>
        /// Facilitator enrollment has its own update method, which takes a bool to enroll or
        /// unenroll.
        /// </summary>
        void UpdateFacilitatorEnrollment(bool enroll);
        ObservableCollection<IDbUser> GetUsersFromDB();
        void PopulateFromStudent(Student user);
        /// <summary>
        /// SaveToDB takes XML elements, while the other SaveToDb members in these interfaces take
        /// REST API objects.
        /// </summary>
        void SaveToDB(XElement soapElements);
        IDbUser GetFacilitatorFromDB();
        /// <summary>
        /// DeleteUserFromDB takes the user id as a string and returns a bool.
        /// </summary>
        bool DeleteUserFromDB(string id);
        IEnumerable<string> GetDuplicateStudentNumbers(IEnumerable<Student> soapUsers, IEnumerable<Student> localNewusers);
        IEnumerable<Student> RemoveDuplicateUsersFromLocalList(IEnumerable<Student> newUserList, IEnumerable<string> duplicatedUserList);
    }
}
