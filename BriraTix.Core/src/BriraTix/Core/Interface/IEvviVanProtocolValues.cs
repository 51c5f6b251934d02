namespace BriraTix.Core.Interface
{
    /// <summary>
    /// Protocol option: the stored value and the text shown for it.
    /// </summary>
    public interface IEvviVanProtocolValues
    {
        string evviVanProtocolValue { get; set; }
        string evviVanProtocolText { get; set; }
    }
}
