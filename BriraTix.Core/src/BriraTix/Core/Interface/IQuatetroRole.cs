namespace BriraTix.Core.Interface
{
    /// <summary>
    /// One role held by the signed-in user.
    /// </summary>
    public interface IQuatetroRole
    {
        RoleTypes role { get; set; }
    }
}
