namespace BriraTix.Core.Interface
{
    /// <summary>
    /// The player's installation values kept in the registry.
    /// </summary>
    public interface IQuatetroRegistry
    {
        string DataLocation { get; }
        string ClientMediaLocation { get; }
        string ModuleLocation { get; }
        string QuatetroLocation { get; }
        string PlayerVersion { get; }
        string ModuleVersion { get; }
        string TemplatesVersion { get; }
        string Version { get; }
        string ManagerQuatetroToken { get; }
    }
}
