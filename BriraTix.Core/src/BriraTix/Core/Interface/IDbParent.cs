/*
 * Declares saving REST API parent courses to the database and reading them back as an observable
 * collection of Parent objects.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Alchemy.Player.Domain;
using Alchemy.RestApi.Interfaces;

namespace BriraTix.Core.Interface
{
    public interface IDbParent
    {
        void SaveToDb(IEnumerable<IParentCourse> parentCourses);
        ObservableCollection<Parent> GetParentCourses();
    }
}
