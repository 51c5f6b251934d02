using Alchemy.ElroRen.Infrastructure;
using System.Windows.Data;


namespace Alchemy.ElroRen.Interface
{
    public interface IRemotesModel
    {
        ICodesFile CodeFileObject { get; set; }
        ListCollectionView Remotes { get; set; }
        /// <summary>
        /// Held apart from the view's own CurrentItem; the contract does not link the two.
        /// </summary>
        Remote CurrentRemote { get; set; }
    }
}
