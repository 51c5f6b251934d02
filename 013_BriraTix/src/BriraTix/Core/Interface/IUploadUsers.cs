namespace BriraTix.Core.Interface
{
    /// <summary>
    /// Uploads the users created on this player.
    /// </summary>
    public interface IUploadUsers
    {
        void Upload();
    }
}
