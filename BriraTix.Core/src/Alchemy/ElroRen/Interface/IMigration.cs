/*
 * A versioned update step run inside a transaction the caller supplies.
 */
using BriraTix.Core.Models;
using System.Data;


namespace BriraTix.Core.Interface
{
    public interface IMigration
    {
        BriraTix.Core.Models.Version Version { get; }
        void RunUpdate(IDbTransaction transaction);
    }
}
