/*
 * In SaveGroupViewModel, setting SaveGroupName clears Msgs before raising change.
 */
namespace BriraTix.Core.Interface
{
    public interface ISaveGroupViewModel : IBaseSaveGroupViewModel
    {
        string SaveGroupName { get; set; }
    }
}
