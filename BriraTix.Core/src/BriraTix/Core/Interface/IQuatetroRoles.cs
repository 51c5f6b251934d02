namespace BriraTix.Core.Interface
{
    /// <summary>
    /// The roles the signed-in user holds.
    /// </summary>
    public interface IQuatetroRoles
    {
        bool hasRole(RoleTypes role);
        bool Add(RoleTypes role);
        bool Remove(RoleTypes role);
        bool Clear();
    }
}
