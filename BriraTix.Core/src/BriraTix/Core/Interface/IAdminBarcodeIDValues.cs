/*
 * Pairs a barcode ID value with display text, plus a binder that fills a list of such entries
 * through the container.
 */
using System.Collections.Generic;
using Prism.Ioc;

namespace BriraTix.Core.Interface;

public interface IAdminBarcodeIDValues
{
    string barcodeIDValue { get; set; }
    string barcodeIDText { get; set; }

    void BindBarcodeIDValues(IContainerProvider unitcontainer, List<IAdminBarcodeIDValues> barcodeIDs);
}
