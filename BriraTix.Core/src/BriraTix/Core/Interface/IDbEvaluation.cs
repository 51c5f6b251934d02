/*
 * Declares one operation that saves a batch of REST API evaluations to the database.
 */
using System.Collections.Generic;

using Alchemy.RestApi.Interfaces;

namespace BriraTix.Core.Interface
{
    public interface IDbEvaluation
    {
        void SaveToDb(IEnumerable<IEvaluation> evaluations);
    }
}
