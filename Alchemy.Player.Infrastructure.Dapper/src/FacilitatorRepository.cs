/*
 * Stores and reads the facilitator record in the Facilitator table, which is linked to a Student
 * row by student number. Each method opens its own connection from the provider and runs its SQL
 * through IDapperWrapper. The student number is encrypted for the lookup, and for storage only
 * when the PiiEncryption feature is on. Values read back are passed through DecryptString before
 * they are returned.
 */
using Alchemy.Player.Domain;
using Alchemy.Player.Domain.Interfaces.Repositories;
using BriraTix.Core.Interface;
using BriraTix.Core.Service;

namespace Alchemy.Player.Infrastructure.Dapper;

public class FacilitatorRepository : IFacilitatorRepository
{
    private readonly IDatabaseConnectionProvider _databaseConnectionProvider;
    private readonly IDapperWrapper _dapperWrapper;
    private readonly IDataEncryptionService _dataEncryptionService;

    public FacilitatorRepository(
        IDatabaseConnectionProvider databaseConnectionProvider, 
        IDapperWrapper dapperWrapper, 
        IDataEncryptionService dataEncryptionService)
    {
        _databaseConnectionProvider = databaseConnectionProvider;
        _dapperWrapper = dapperWrapper;
        _dataEncryptionService = dataEncryptionService;
    }

    /// <summary>
    /// Looks up the student's id by the encrypted student number, then inserts a Facilitator row
    /// with that id. QueryFirst throws when no student matches, so an unknown number ends in an
    /// exception rather than in false. The method returns true when the insert affects at least one
    /// row.
    /// </summary>
    public bool EnrollNewFacilitator(Facilitator facilitator)
    {
        using (var connection = _databaseConnectionProvider.GetDbConnection())
        {
            var getStudentId = _dapperWrapper.QueryFirst<long>(connection, @"SELECT StudentId 
                        FROM Student 
                        WHERE StudentNumber = @studentNumber",
                new { studentNumber = _dataEncryptionService.EncryptString(facilitator.StudentNumber) }
            );

            // The stored form is chosen at call time: encrypted when the PiiEncryption feature is
            // enabled, the plain number otherwise.
            var result = _dapperWrapper.Execute(connection, @"INSERT INTO Facilitator (StudentID, StudentNumber)
                        VALUES (@StudentID,@StudentNumber)",
                new
                {
                    StudentID = getStudentId,
                    StudentNumber = FeatureService.IsFeatureEnabled(FeatureService.Keys.PiiEncryption)
                    ? _dataEncryptionService.EncryptString(facilitator.StudentNumber)
                    : facilitator.StudentNumber
                }
            );

            return result > 0;
        }
    }

    public Facilitator GetFacilitator()
    {
        using (var connection = _databaseConnectionProvider.GetDbConnection())
        {
            // LIMIT 1 with no ORDER BY returns whichever facilitator row SQLite yields first. The
            // result is null when the table is empty, and the null check below then skips
            // decryption.
            var result = _dapperWrapper.QueryFirstOrDefault<Facilitator>(connection, @"SELECT StudentNumber 
                        FROM Facilitator 
                        LIMIT 1"
            );

            if (result != null) result.StudentNumber = _dataEncryptionService.DecryptString(result.StudentNumber);

            return result;
        }
    }

    public Student GetStudentFacilitator()
    {
        using (var connection = _databaseConnectionProvider.GetDbConnection())
        {
            // Joins on StudentNumber as stored, so rows match only when both tables hold the
            // number in the same form. The result is null when there is no facilitator or no
            // matching student.
            var result = _dapperWrapper.QueryFirstOrDefault<Student>(connection, @"SELECT s.StudentNumber, s.FirstName, s.LastName 
                        FROM Facilitator AS f 
                            JOIN Student AS s 
                                ON f.StudentNumber = s.StudentNumber 
                        LIMIT 1"
            );

            if (result != null)
            {
                result.StudentNumber = _dataEncryptionService.DecryptString(result.StudentNumber);
                result.FirstName = _dataEncryptionService.DecryptString(result.FirstName);
                result.LastName = _dataEncryptionService.DecryptString(result.LastName);
            }

            return result;
        }
    }

    public bool UnenrollUser()
    {
        using (var connection = _databaseConnectionProvider.GetDbConnection())
        {
            // Removes every facilitator row. Returns false when the table was already empty.
            var result = _dapperWrapper.Execute(connection, "DELETE FROM Facilitator");
            return result > 0;
        }
    }
}
