/*
 * Describes a stored category with an id, a name and a nullable order, and can save a batch of
 * REST API categories.
 */
using System.Collections.Generic;

using Alchemy.RestApi.Interfaces;

namespace BriraTix.Core.Interface
{
    public interface IDbCategory
    {
        long Id { get; set; }
        string Name { get; set; }
        long? Order { get; set; }
        void SaveToDb(IEnumerable<ICategory> categories);
    }
}
