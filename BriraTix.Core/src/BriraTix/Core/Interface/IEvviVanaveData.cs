namespace BriraTix.Core.Interface
{
    /// <summary>
    /// Saves the EvviVan settings.
    /// </summary>
    public interface IEvviVanaveData
    {
    }
}
