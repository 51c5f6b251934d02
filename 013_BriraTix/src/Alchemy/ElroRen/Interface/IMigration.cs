using Alchemy.ElroRen.Models;
using System.Data;


namespace Alchemy.ElroRen.Interface
{
    public interface IMigration
    {
        /// <summary>
        /// Written in full so that adding using System cannot make Version ambiguous with
        /// System.Version.
        /// </summary>
        Alchemy.ElroRen.Models.Version Version { get; }
        void RunUpdate(IDbTransaction transaction);
    }
}
