/*
 * Exposes the diagnostics output as one settable string for the admin view.
 */
namespace BriraTix.Core.Interface
{
    public interface IDiagnosticsAdminViewModel
    {
        string DiagnosticsResponse { get; set; }
    }
}
