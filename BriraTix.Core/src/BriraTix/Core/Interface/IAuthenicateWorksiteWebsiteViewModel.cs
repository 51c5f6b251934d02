/*
 * View-model contract that toggles closability and handles Next with the current URL.
 */
namespace BriraTix.Core.Interface;

public interface IAuthenicateWorksiteWebsiteViewModel
{
    void SetClosable(bool cancelable);
    void OnNextButtonClick(string currentURL);
}
