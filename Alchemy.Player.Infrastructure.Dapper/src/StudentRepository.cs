/*
 * Stores and reads Student rows through the injected Dapper wrapper, and each public method takes
 * its own connection from the provider and disposes it before returning. AddStudent, AddStudents
 * and WriteEncryptedRecords open the connection, start a transaction and send every row through
 * the one private insert helper. They commit when all rows succeed, and on any exception they roll
 * back and rethrow. The two read methods project each queried row into a new Student with
 * decrypted fields, while the delete methods run a single statement with no transaction.
 */
using System.Data;
using BriraTix.Core.Interface;
using Dapper;
using Alchemy.Player.Domain;
using Alchemy.Player.Domain.Interfaces.Repositories;

namespace Alchemy.Player.Infrastructure.Dapper
{
    /// <summary>
    /// Student numbers and names are stored encrypted; every read decrypts them and every write or
    /// lookup encrypts the value first.
    /// </summary>
    public class StudentRepository : IStudentRepository
    {
        private readonly IDatabaseConnectionProvider _databaseConnectionProvider;
        private readonly IDataEncryptionService _dataEncryptionService;
        private IDapperWrapper _dapperWrapper;

        public StudentRepository(
            IDatabaseConnectionProvider databaseConnectionProvider,
            IDapperWrapper dapperWrapper,
            IDataEncryptionService dataEncryptionService)
        {
            _databaseConnectionProvider = databaseConnectionProvider;
            _dapperWrapper = dapperWrapper;
            _dataEncryptionService = dataEncryptionService;
        }

        #region Public Methods

        public bool AddStudent(Student student)
        {
            using (var connection = _databaseConnectionProvider.GetDbConnection())
            {
                // Opened explicitly so the transaction below can begin; the using block closes the
                // connection on every path, including the rethrow.
                connection.Open();

                using (var transaction = connection.BeginTransaction())
                {
                    try
                    {
                        // The helper's encrypt flag defaults to true, so the number and both names
                        // go to the database as ciphertext.
                        AddStudentUsingTransaction(student, connection, transaction);
                        transaction.Commit();
                        // Returns true only on commit; a failure rethrows rather than returning
                        // false.
                        return true;
                    }
                    catch (Exception)
                    {
                        // Rolling back before the rethrow leaves no partial row from this call in
                        // the table.
                        transaction.Rollback();
                        throw;
                    }
                }
            }
        }

        public bool AddStudents(IEnumerable<Student> students)
        {
            using (var connection = _databaseConnectionProvider.GetDbConnection())
            {
                connection.Open();

                using (var transaction = connection.BeginTransaction())
                {
                    try
                    {
                        // All rows share one transaction, so the batch is all or nothing: if the
                        // third of five students fails, the first two are rolled back too. An
                        // empty sequence commits nothing and still returns true.
                        foreach (var student in students)
                        {
                            AddStudentUsingTransaction(student, connection, transaction);
                        }

                        transaction.Commit();
                        return true;
                    }
                    catch (Exception)
                    {
                        transaction.Rollback();
                        throw;
                    }
                }
            }
        }

        public void WriteEncryptedRecords(bool encryptRecords, IEnumerable<Student> students)
        {
            // The delete runs inside the transaction that follows, so if the insert fails, the
            // existing records are kept.
            using (var connection = _databaseConnectionProvider.GetDbConnection())
            {
                connection.Open();

                using (var transaction = connection.BeginTransaction())
                {
                    try
                    {
                        // The transaction is passed to the wrapper so that the delete is part of
                        // it, which is what lets the rollback below restore the old rows.
                        _dapperWrapper.Execute(connection, "DELETE FROM Student", null, transaction);
                        foreach (var student in students)
                        {
                            // Passing false stores the values as given, which suits records that
                            // are already encrypted; the read methods always decrypt.
                            AddStudentUsingTransaction(student, connection, transaction, encrypt: encryptRecords);
                        }
                        // An empty students sequence commits only the delete and leaves the
                        // Student table empty.
                        transaction.Commit();
                    }
                    catch (Exception)
                    {
                        // Any failure, whether in the delete or in one of the inserts, undoes the
                        // whole replacement before the exception reaches the caller.
                        transaction.Rollback();
                        throw;
                    }
                }
            }
        }

        public IEnumerable<Student> GetNewStudents()
        {
            using (var connection = _databaseConnectionProvider.GetDbConnection())
            {
                // Because the results are projected after the connection is disposed, decryption
                // depends on the wrapper returning a buffered sequence.
                return _dapperWrapper.Query<Student>(connection,
                    "SELECT * \r\n" +
                    "                        FROM Student \r\n" +
                    "                        WHERE New = 1", null)
                    .Select(x => new Student(x)
                    {
                        StudentNumber = _dataEncryptionService.DecryptString(x.StudentNumber),
                        FirstName = _dataEncryptionService.DecryptString(x.FirstName),
                        LastName = _dataEncryptionService.DecryptString(x.LastName),
                    });
            }
        }

        public IEnumerable<Student> GetStudents()
        {
            using (var connection = _databaseConnectionProvider.GetDbConnection())
            {
                // This works the same way as GetNewStudents but has no filter on New, so it
                // returns every stored row with its number and names decrypted.
                return _dapperWrapper.Query<Student>(connection, "SELECT * FROM Student", null)
                    .Select(x => new Student(x)
                    {
                        StudentNumber = _dataEncryptionService.DecryptString(x.StudentNumber),
                        FirstName = _dataEncryptionService.DecryptString(x.FirstName),
                        LastName = _dataEncryptionService.DecryptString(x.LastName),
                    });
            }
        }

        public bool DeleteAll()
        {
            using (var connection = _databaseConnectionProvider.GetDbConnection())
            {
                // There is no WHERE clause and no transaction, so every row is removed at once,
                // whatever its New flag.
                var affectedRows = _dapperWrapper.Execute(connection, "DELETE FROM Student", null);
                // Returns false when the table was already empty, not only when the delete fails.
                return affectedRows > 0;
            }
        }

        public bool DeleteStudent(string studentNumber)
        {
            using (var connection = _databaseConnectionProvider.GetDbConnection())
            {
                // A match needs the encryption to give the same ciphertext for the same input each
                // time; otherwise no row would ever match.
                var affectedRows = _dapperWrapper.Execute(connection,
                    "DELETE FROM Student \r\n" +
                    "                        WHERE StudentNumber = @studentNumber", new { studentNumber = _dataEncryptionService.EncryptString(studentNumber) });
                // Every row whose stored number equals the encrypted input is removed, so
                // duplicates go together; true means at least one row matched.
                return affectedRows > 0;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The encrypt flag covers only the number and the two names; worksite and barcode fields
        /// are always stored as given.
        /// </summary>
        private void AddStudentUsingTransaction(Student student, IDbConnection connection, IDbTransaction transaction, bool encrypt = true)
        {
            // Dapper binds each @ name to the member of the same name in the object below, so a
            // renamed column must be renamed in both places.
            const string sql =
                "INSERT INTO Student (StudentNumber, LastName, FirstName, New, Worksite, BarcodeID1, BarcodeID2, BarcodeID3, BarcodeID4, BarcodeID5, BarcodeID6, BarcodeID7, BarcodeID8, BarcodeID9, BarcodeID10) \r\n" +
                "                VALUES (@StudentNumber, @LastName, @FirstName, @New, @Worksite, @BarcodeID1, @BarcodeID2, @BarcodeID3, @BarcodeID4, @BarcodeID5, @BarcodeID6, @BarcodeID7, @BarcodeID8, @BarcodeID9, @BarcodeID10)";

            // New, Worksite and the ten barcode values are bound as they are on the Student, and
            // the transaction argument makes the insert part of the caller's transaction.
            var affectedRows = _dapperWrapper.Execute(connection, sql,
                new
                {
                    StudentNumber = encrypt ? _dataEncryptionService.EncryptString(student.StudentNumber) : student.StudentNumber,
                    LastName = encrypt ? _dataEncryptionService.EncryptString(student.LastName) : student.LastName,
                    FirstName = encrypt ? _dataEncryptionService.EncryptString(student.FirstName) : student.FirstName,
                    student.New,
                    student.Worksite,
                    student.BarcodeID1,
                    student.BarcodeID2,
                    student.BarcodeID3,
                    student.BarcodeID4,
                    student.BarcodeID5,
                    student.BarcodeID6,
                    student.BarcodeID7,
                    student.BarcodeID8,
                    student.BarcodeID9,
                    student.BarcodeID10
                }, transaction);
        }

        #endregion
    }
}
