/*
 * Looks up text by key, with overloads that also take a UI locale or a CommandNames value, and
 * holds shared state such as the child window and the selected view and command.
 * PresentationViewModel reads its captions through getMessage.
 */
using BriraTix.Core.Infrastructure;

namespace BriraTix.Core.Interface
{
    public interface IMessages
    {
        string xmlFileName { get; set; }
        object ChildWindow { get; set; }
        object SelectedCommand { get; set; }
        object SelectedView { get; set; }
        string Advanced { get; set; }
        bool IsMainAlreadyLoaded { get; set; }
        string singleSetOffRemoteId { get; set; }
        string DisposeModelName { get; set; }
        
        void ChangeDefaultLocale(string locale);
        string getMessage(string strToFind);
        string getMessage(string strToFind, string uiLocale);
        string getMessageNoFault(string strToFind);
        string getMessage(string strToFind, CommandNames commandName);
        string GetText(string id, string uiLocale);
    }
}
