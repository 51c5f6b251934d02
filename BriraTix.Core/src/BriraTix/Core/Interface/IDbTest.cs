/*
 * Declares one operation that saves a batch of REST API tests to the database.
 */
using System.Collections.Generic;

using Alchemy.RestApi.Interfaces;

namespace BriraTix.Core.Interface
{
    public interface IDbTest
    {
        void SaveToDb(IEnumerable<ITest> tests);
    }
}
