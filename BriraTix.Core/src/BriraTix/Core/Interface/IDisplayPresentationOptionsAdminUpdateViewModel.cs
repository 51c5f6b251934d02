/*
 * Exposes two lock flags for presentation options, one for the game and one for feedback.
 */
namespace BriraTix.Core.Interface
{
    public interface IDisplayPresentationOptionsAdminUpdateViewModel
    {
        bool GameLocked { get; set; }
        bool FeedbackLocked { get; set; }
    }
}
