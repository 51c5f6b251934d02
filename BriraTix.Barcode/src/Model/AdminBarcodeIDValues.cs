using System.Collections.Generic;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.Barcode.Model
{
    /// <summary>
    /// One of the ten barcode slots of a learner record (BarcodeID1 to BarcodeID10).
    /// </summary>
    public class AdminBarcodeIDValues : IAdminBarcodeIDValues, IAdminSUBarcodeHashFieldValues
    {
        public string barcodeIDValue { get; set; }
        public string barcodeIDText { get; set; }

        public string barcodeHashFieldValue
        {
            get => barcodeIDValue;
            set => barcodeIDValue = value;
        }

        public string barcodeHashFieldText
        {
            get => barcodeIDText;
            set => barcodeIDText = value;
        }

        /// <summary>
        /// Appends the ten slots; the list is not cleared first.
        /// </summary>
        public void BindBarcodeIDValues(IContainerProvider unitcontainer, List<IAdminBarcodeIDValues> barcodeIDs)
        {
            for (int slot = 1; slot <= 10; slot++)
            {
                barcodeIDs.Add(new AdminBarcodeIDValues { barcodeIDValue = "BarcodeID" + slot, barcodeIDText = "Barcode ID " + slot });
            }
        }

        /// <summary>
        /// The value that is hashed is taken from one of the same ten slots.
        /// </summary>
        public void BindSUBarcodeHashFieldValues(IContainerProvider unityContainer, List<IAdminSUBarcodeHashFieldValues> barcodeHashFields)
        {
            for (int slot = 1; slot <= 10; slot++)
            {
                barcodeHashFields.Add(new AdminBarcodeIDValues { barcodeIDValue = "BarcodeID" + slot, barcodeIDText = "Barcode ID " + slot });
            }
        }
    }
}
