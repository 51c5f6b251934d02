using System;
using BriraTix.Core.Interface;

namespace BriraTix.Facilitator.Model
{
    /// <summary>
    /// Writes the "facilitator required" setting of the facilitator admin screen, as "yes" or "no".
    /// </summary>
    public class FacilitatorAdminSaveData
    {
        /// <summary>
        /// Any vm other than the screen's view model throws, so the caller stays on the screen.
        /// </summary>
        public void SaveData(object vm, IQuatetroConfig sisConfig)
        {
            if (vm is not IFacilitatorAdminUpdateViewModel viewModel)
            {
                throw new ArgumentException("The facilitator admin view model is required.", nameof(vm));
            }

            sisConfig.UpdateConfigValue("//training_module//facilitator_required", viewModel.IsFacilitatorRequiredChecked ? "yes" : "no");
        }
    }
}
