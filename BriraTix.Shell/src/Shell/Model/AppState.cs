/*
 * Holds shell-wide flags and the current play mode as plain settable properties behind IAppState,
 * with no logic of its own.
 */
using BriraTix.Core.Interface;

namespace BriraTix.Shell.Model
{
    public class AppState : IAppState
    {
        public string PlayMode { get; set; }
        public bool AutoLoggedOffUser { get ; set; }
        public bool ReturnToSelfServiceSettingsAfterSelectFacilitator { get; set; }
        public bool CanPopUpConnectivtyChange { get; set; }

        public bool ReturnToManageUsersAfterSavingGroup { get; set; }
    }
}
