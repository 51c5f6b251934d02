/*
 * Two admin barcode contracts. The first saves data from an untyped view model object into the
 * configuration. The second holds a hash-field value and text pair and binds a list of those
 * entries through the container.
 */
using System.Collections.Generic;
using Prism.Ioc;

namespace BriraTix.Core.Interface;

public interface IAdminBarcodeSUUpdateSaveData
{
    void SaveData(object vm, IQuatetroConfig sisConfig);
}

public interface IAdminSUBarcodeHashFieldValues
{
    string barcodeHashFieldValue { get; set; }
    string barcodeHashFieldText { get; set; }

    void BindSUBarcodeHashFieldValues(IContainerProvider unityContainer,
        List<IAdminSUBarcodeHashFieldValues> barcodeHashFields);
}
