/*
 * Reads parents with their courses, deletes all parents or their translations, saves a set, and
 * looks up a translated name by course id.
 */
using System.Collections.Generic;

namespace Alchemy.Player.Domain.Interfaces.Repositories
{
    public interface IParentRepository
    {
        IEnumerable<Parent> GetAllParentsIncludeCourses();

        void DeleteAllTranslatedParents();

        void DeleteAllParents();

        void SaveParents(IEnumerable<Parent> parents);

        string GetTranslatedParentName(string playerLocale, string courseID);
    }
}
