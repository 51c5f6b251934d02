/*
 * Contract over a codes file of remotes. It loads the file using a container and keeps the remote
 * list, a table of valid remotes and an observable collection of available strings. It maps
 * between remote IDs, MAC IDs and friendly numbers, and writes the list back.
 */
using System.Collections;
using BriraTix.Core.Infrastructure;
using Prism.Ioc;

namespace BriraTix.Core.Interface;

public interface ICodesFile
{
    MTObservableCollection<string> availableArray { get; set; }
    RemotesList RL { get; set; }
    Hashtable GetvalidRemotes { get; set; }

    Remote getRemote(IEnumerable myList, string remoteID);
    int getFriendly(IEnumerable myList, string remoteID);
    int getFriendlyAnswer(string remoteAnswer);
    /// <summary>
    /// Unlike the other lookups, this one takes the remote ID as an int.
    /// </summary>
    string getMacID(IEnumerable myList, int remoteID);
    bool checkIfRemoteIdInFile(IEnumerable myList, string remoteID);
    /// <summary>
    /// An ordinary method despite its constructor-like name; it takes the file name and a
    /// container.
    /// </summary>
    void CodesFile(string filename, IContainerProvider _container);
    void addItemToRemoteList(string remotemacid, int friendlynum, string remoteBattery);
    void deleteItemFromAvailableList(MTObservableCollection<string> myArr, int item);
    void WriteCodesFile(RemotesList remotes);
    void addItemToAvailableList(MTObservableCollection<string> myArr, int item);
    void deleteItemFromRemoteList(RemotesList myList, int item);
}
