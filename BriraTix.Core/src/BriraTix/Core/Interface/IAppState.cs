using BriraTix.Core.Infrastructure;

namespace BriraTix.Core.Interface;

/// <summary>
/// Interface to represent the global state of the Quatetro Player.
/// </summary>
public interface IAppState
{
    /// <summary>
    /// Gets/Sets the global application play mode.
    /// </summary>
    string PlayMode { get; set; }

    /// <summary>
    /// Gets/Sets a Boolean value that is True when the user is normal, and False when an
    /// ADMIN has logged in by using the BriraTix.  Declared here
    /// to allow persistence across View-ViewModel pairings.
    /// </summary>
    bool AutoLoggedOffUser { get; set; }
    
    /// <summary>
    /// These flags live in app-wide state, so one view can set one and another can read it.
    /// </summary>
    bool ReturnToSelfServiceSettingsAfterSelectFacilitator { get; set; }
    /// <summary>
    /// Has the same name as the CanPopUpConnectivtyChange event class.
    /// </summary>
    bool CanPopUpConnectivtyChange { get; set; }

    bool ReturnToManageUsersAfterSavingGroup { get; set; }
}
