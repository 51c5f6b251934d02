/*
 * View-model contract with two badge-registration booleans and a message string.
 */
namespace BriraTix.Core.Interface;

public interface IAdminUpdateBarcodeViewModel
{
    bool IsBadgeRegistrationChecked { get; set; }
	string Message { get; set; }
    bool BadgeReistrationIsChecked { get; set; }
}
