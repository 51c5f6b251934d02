namespace BriraTix.Core.Interface
{
    /// <summary>
    /// Uploads the users created on this player; returns how many the server took.
    /// </summary>
    public interface IUploadUsers
    {
        int Upload();
    }
}
