/*
 * Removes the currently selected remote. Its number goes back to the available pool, the entry
 * leaves the remote list and the valid set, the codes file is rewritten, and the selection moves
 * to the first remaining remote. With no selection it does nothing, and exceptions are logged.
 */
using System;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.Remotes.Model;

public class RemoteRemoveModel : IRemoteRemoveModel
{
    private IRemotesModel _remoteobj;
    private IContainerProvider _containerProvider;


    public void RemoveRemote(IContainerProvider containerProvider)
    {
        try
        {
            _containerProvider = containerProvider;
            _remoteobj = containerProvider.Resolve<IRemotesModel>();
            if (_remoteobj.CurrentRemote == null)
            {
                return;
            }

            var remoteno = _remoteobj.CurrentRemote.RemoteNumber;
            // The number is returned to the pool before the entry is removed from RL, and the
            // codes file is written from the updated RL.
            _remoteobj.CodeFileObject.addItemToAvailableList(_remoteobj.CodeFileObject.availableArray, remoteno);
            _remoteobj.CodeFileObject.deleteItemFromRemoteList(_remoteobj.CodeFileObject.RL, remoteno);
            _remoteobj.CodeFileObject.GetvalidRemotes.Remove(remoteno.ToString());
            _remoteobj.CodeFileObject.WriteCodesFile(_remoteobj.CodeFileObject.RL);
            // For example, if two remotes remain, RL[0] becomes the selection; if the list is now
            // empty, the selection becomes null.
            _remoteobj.CurrentRemote = _remoteobj.CodeFileObject.RL.Count > 0 ? _remoteobj.CodeFileObject.RL[0] : null;
        }
        catch (Exception ex)
        {
            _containerProvider.Resolve<ICustomLogger>().LogException(ex);
        }
    }
}
