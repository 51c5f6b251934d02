/*
 * Rebuilds the Student table around an integer key and then, when the PII encryption feature is
 * on, encrypts existing student numbers and names in place. RunUpdate first executes Script, which
 * copies students into a new table, re-links Facilitator and Is_In_Group through the old text key
 * and restores their foreign keys. Only after that does it read back every student and rewrite
 * each row with encrypted values. The encryption step therefore relies on the integer StudentID
 * and the StudentNumber column that the script creates.
 */
using System.Data;
using Dapper;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Service;
using Version = BriraTix.Core.Models.Version;

namespace Alchemy.Player.Infrastructure.Dapper.Migrations
{
    public class v8_01_005 : Migration
    {
        public override Version Version => new Version("8.01.005");

        /// <summary>
        /// The remapping hinges on NewStudent.StudentNumber holding the old text StudentID, because
        /// the step 2 joins match old child rows on that column. For example, a student with old id
        /// 'A17' might get StudentID 1 and StudentNumber 'A17', and an Is_In_Group row with UserID
        /// 'A17' is copied with UserID 1. These are inner joins, so a child row whose old id
        /// matches no student is not copied and disappears when the temp tables are dropped. The
        /// child tables are rebuilt a second time so that their foreign keys point at Student after
        /// NewStudent takes its name. Last_Group is dropped and its data is not carried over.
        /// </summary>
        protected override string Script => @"

        -- The purpose of this database migration is to change the Student table's primary key from a text field to a numeric
        -- field - while preserving the original value of the text field as the student number - and realign foreign keyed
        -- tables to the new primary key.

        -- STEP 1:  CREATE NEW STUDENT TABLE AND POPULATE.

        -- Create new student table, temporarily named.
        CREATE TABLE NewStudent
        (
            StudentID       INTEGER PRIMARY KEY,
            StudentNumber   TEXT,
            LastName        TEXT,
            FirstName       TEXT,
            New             INTEGER,
            Worksite        TEXT,
            BarcodeID1      TEXT,
            BarcodeID2      TEXT,
            BarcodeID3      TEXT,
            BarcodeID4      TEXT,
            BarcodeID5      TEXT,
            BarcodeID6      TEXT,
            BarcodeID7      TEXT,
            BarcodeID8      TEXT,
            BarcodeID9      TEXT,
            BarcodeID10     TEXT
        );

        -- Populate the new student table with values from the old one.  The only difference is that the new StudentNumber column
        -- will hold the old StudentID value, and the new StudentID value is just an auto-assigned numeric primary key.
        INSERT INTO NewStudent (StudentNumber, LastName, FirstName, New, Worksite, BarcodeID1, BarcodeID2, BarcodeID3, BarcodeID4, BarcodeID5, BarcodeID6, BarcodeID7, BarcodeID8, BarcodeID9, BarcodeID10)
            SELECT StudentId,
                    LastName,
                    FirstName,
                    New,
                    Worksite,
                    BarcodeID1,
                    BarcodeID2,
                    BarcodeID3,
                    BarcodeID4,
                    BarcodeID5,
                    BarcodeID6,
                    BarcodeID7,
                    BarcodeID8,
                    BarcodeID9,
                    BarcodeID10
                FROM Student;

        -- STEP 2:  UPDATE REFERENCES TO StudentID IN FOREIGN KEY TABLES.

        -- The Facilitator table has a foreign key over to Student.  We need to remove this foreign key so that we can re-
        -- correlate Facilitator table data to the new primary key in Student.  Since SQLite does not support altering
        -- constraints, we need to create a new Facilitator table and populate it with the correctly linked data.

        -- Rename the existing table to a temp name.
        ALTER TABLE Facilitator RENAME TO Facilitator_Temp;

        -- Create a new table with the new configuration, sans foreign keys.
        CREATE TABLE Facilitator
        (
            StudentID INTEGER PRIMARY KEY -- The new StudentID column is now an integer, not text.
        );

        -- Populate the new table.
        INSERT INTO Facilitator (StudentID)
            SELECT s.StudentID
                FROM NewStudent s, Facilitator_Temp d
                WHERE d.StudentID = s.StudentNumber;

        -- The Is_In_Group table has a foreign key over to Student.  We need to remove this foreign key so that we can re-
        -- correlate Is_In_Group table data to the new primary key in Student.  Since SQLite does not support altering
        -- constraints, we need to create a new Is_In_Group table and populate it with the correctly linked data.

        -- Rename the existing table to a temp name.
        ALTER TABLE Is_In_Group RENAME TO Is_In_Group_Temp;

        -- Create a new table with the new configuration, sans foreign keys.
        CREATE TABLE Is_In_Group
        (
            Is_In_GroupID INTEGER PRIMARY KEY,
            User_GroupID  INTEGER,
            UserID        INTEGER, -- The new UserID column is now an integer, not text.
            UserRemote    TEXT
        );

        -- Populate the new table.
        INSERT INTO Is_In_Group (Is_In_GroupID, User_GroupID, UserID, UserRemote)
            SELECT d.Is_In_GroupID, d.User_GroupID, s.StudentID, d.UserRemote
                FROM NewStudent s, Is_In_Group_Temp d
                WHERE d.UserID = s.StudentNumber;

        -- The Last_Group table has a foreign key over to Student.  However, this table is not used so we will just drop it.
        DROP TABLE Last_Group;

        -- STEP 3:  REESTABLISH FOREIGN KEYS.

        -- Delete the old temporary Facilitator table (this still foreign keys over to Student).
        DROP TABLE Facilitator_Temp;

        -- Delete the old temporary Is_In_Group table (this still foreign keys over to Student).
        DROP TABLE Is_In_Group_Temp;

        -- Delete the old Student table.
        DROP TABLE Student;

        -- Finalize the new Student table.
        ALTER TABLE NewStudent RENAME TO Student;

        -- Rename the new table to a temp name.
        ALTER TABLE Facilitator RENAME TO Facilitator_Temp;

        -- Create the new table again - this time with foreign key.
        CREATE TABLE Facilitator
        (
            StudentID INTEGER PRIMARY KEY,
            FOREIGN KEY (StudentID) REFERENCES Student (StudentID)
        );

        -- Populate the new table.  Done!
        INSERT INTO Facilitator (StudentId)
            SELECT StudentId FROM Facilitator_Temp;

        -- Rename the new table to a temp name.
        ALTER TABLE Is_In_Group RENAME TO Is_In_Group_Temp;

        -- Create the new table again - this time with foreign keys.
        CREATE TABLE Is_In_Group
        (
            Is_In_GroupID INTEGER PRIMARY KEY,
            User_GroupID  INTEGER,
            UserID        TEXT,
            UserRemote    TEXT,
            FOREIGN KEY (UserID) REFERENCES Student (StudentID),
            FOREIGN KEY (User_GroupID) REFERENCES User_Group (User_GroupID)
        );

        -- Populate the new table.  Done!
        INSERT INTO Is_In_Group (Is_In_GroupID, User_GroupID, UserID, UserRemote)
            SELECT Is_In_GroupID, User_GroupID, UserID, UserRemote FROM Is_In_Group_Temp;

        -- STEP 4: CLEANUP.

        DROP TABLE Facilitator_Temp;
        DROP TABLE Is_In_Group_Temp;
";

        /// <summary>
        /// The schema script must run first, since the encryption pass below reads the
        /// StudentNumber column and the integer StudentID that only exist after it.
        /// </summary>
        public override void RunUpdate(IDbTransaction transaction)
        {
            // Begin basic migration.
            transaction.Connection.Execute(Script);

            // With the feature off, the migration ends after the schema change and the student
            // values stay as they were.
            if (!FeatureService.IsFeatureEnabled(FeatureService.Keys.PiiEncryption))
            {
                return;
            }
            
            // Encrypt EXISTING PII
            string sql = "SELECT StudentID, StudentNumber, FirstName, LastName FROM Student";

            // Loads every student at once; the StudentID values read here are the new integer keys
            // assigned by the script.
            var students = transaction.Connection.Query<StudentRecordSet>(sql);
            // One encryption service instance is reused for every row.
            var crypto = new DataEncryptionService();

            //Now, update each row.
            foreach (var student in students)
            {
                // Each row is matched by StudentID, so only the three text columns change and the
                // key the child tables reference stays the same.
                const string updateStudentTableSql = @"UPDATE Student
                        SET StudentNumber = @StudentNumber,
                            FirstName = @FirstName,
                            LastName = @LastName
                        WHERE StudentID = @StudentID";

                // StudentNumber, FirstName and LastName are each encrypted separately before being
                // bound as named parameters matching the placeholders above.
                var parameters = new {
                    StudentID = student.StudentID,
                    StudentNumber = crypto.EncryptString(student.StudentNumber),
                    FirstName = crypto.EncryptString(student.FirstName),
                    LastName = crypto.EncryptString(student.LastName),
                };
                // Passing the transaction makes each row update part of the migration's
                // transaction.
                transaction.Connection.Execute(updateStudentTableSql, parameters, transaction);
            }
        }

        /// <summary>
        /// Row shape for the student read; the property names match the selected columns so that
        /// Dapper maps the results by name.
        /// </summary>
        private class StudentRecordSet
        {
            /// <summary>
            /// Held as long because SQLite integer primary keys are 64-bit.
            /// </summary>
            public long StudentID { get; set; }
            public string StudentNumber { get; set; }
            public string FirstName { get; set; }
            public string LastName { get; set; }
        }
    }
}
