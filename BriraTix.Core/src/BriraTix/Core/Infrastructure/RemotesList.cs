namespace BriraTix.Core.Infrastructure
{
    /// <summary>
    /// The registered remotes, as the remote screens show them.
    /// </summary>
    public class RemotesList : MTObservableCollection<Remote>
    {
        public void AddRemote(Remote remote)
        {
            Add(remote);
        }

        public void RemoveRemote(Remote remote)
        {
            Remove(remote);
        }

        /// <summary>
        /// The remote with this radio address, or null.
        /// </summary>
        public Remote GetRemote(string macAddress)
        {
            foreach (var remote in this)
            {
                if (remote.MacAddress == macAddress)
                {
                    return remote;
                }
            }

            return null;
        }
    }
}
