/*
 * Generic store access: LINQ querying plus lookups, add, update and remove; Find, Single and First
 * take Func delegates, which a query provider cannot translate, unlike queries built on
 * AsQueryable.
 */
using System.Collections.Generic;
using System.Linq;

namespace BriraTix.Core.Interface
{
    public interface IRepository<T>
        {
            IQueryable<T> AsQueryable();
            IEnumerable<T> GetAll();
            IEnumerable<T> Find(System.Func<T, bool> where);
            T Single(System.Func<T, bool> where);
            T First(System.Func<T, bool> where);
            void Remove(T entity);
            void Add(T entity);
            void Update(T entity);
        }
}
