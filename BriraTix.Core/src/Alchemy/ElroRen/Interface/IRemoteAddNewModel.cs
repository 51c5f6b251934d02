/*
 * Exposes a single close-click action, addClose_Click.
 */
namespace BriraTix.Core.Interface {
    public interface IRemoteAddNewModel {
        void addClose_Click();
    }
}
