/*
 * Reads every student or only new ones, adds one or many, deletes one by string id or all, and
 * writes records given an encryptRecords flag.
 */
using System.Collections.Generic;

namespace Alchemy.Player.Domain.Interfaces.Repositories
{
    public interface IStudentRepository
    {
        IEnumerable<Student> GetStudents();

        IEnumerable<Student> GetNewStudents();

        bool DeleteAll();

        bool AddStudent(Student student);

        bool AddStudents(IEnumerable<Student> students);

        bool DeleteStudent(string id);

        void WriteEncryptedRecords(bool encryptRecords, IEnumerable<Student> students);
    }
}
