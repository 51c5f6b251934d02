/*
 * View-model contract for barcode settings: barcode field names, ID and hash-field option lists,
 * the badge registration and hash toggles, the salt value, and a status message.
 */
using System.Collections.Generic;

namespace BriraTix.Core.Interface;

public interface IAdminSUUpdateBarcodeViewModel
{
    List<string> Barcodefields { get; }
	List<IAdminBarcodeIDValues> BarcodeIDs { get; }
	List<IAdminSUBarcodeHashFieldValues> BarcodeHashFields { get; }
    bool IsBadgeRegistrationChecked { get; set; }
    string BarcodeFieldsValue { get; set; }
    bool IsBarcodeHashValueChecked { get; set; }
    string BarcodesaltValue { get; set; }
    string Message { get; set; }

}
