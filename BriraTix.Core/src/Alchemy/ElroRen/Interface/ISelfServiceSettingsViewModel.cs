/*
 * Two self-service flags plus a parameterless Init method.
 */
namespace BriraTix.Core.Interface
{
    public interface ISelfServiceSettingsViewModel
    {
        void Init();

        bool SelfServiceRequireFacilitator { get; set; }
        bool KioskAllowRetakes { get; set; }
    }
}
