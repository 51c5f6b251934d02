/*
 * Holds the codes file, a WPF collection view of remotes, and the current Remote.
 */
using BriraTix.Core.Infrastructure;
using System.Windows.Data;


namespace BriraTix.Core.Interface
{
    public interface IRemotesModel
    {
        ICodesFile CodeFileObject { get; set; }
        ListCollectionView Remotes { get; set; }
        Remote CurrentRemote { get; set; }
    }
}
