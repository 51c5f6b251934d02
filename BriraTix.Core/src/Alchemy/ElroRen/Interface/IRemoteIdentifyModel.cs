/*
 * Exposes a single close-click action, idClose_Click.
 */
namespace BriraTix.Core.Interface {
    public interface IRemoteIdentifyModel {
        void idClose_Click();
    }
}
