/*
 * Supplies the two display resolution choices, full screen and window, as pairs of a value and
 * localised text.
 */
using System.Collections.Generic;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.Display.Model
{
    class DisplayAdminResolutionValues : IDisplayAdminResolutionValues
    {
        public string displayResolutionValues { get; set; }
        public string displayResolutionText { get; set; }

        /// <summary>
        /// Appends both entries to the caller's list in that order without clearing it. The stored
        /// values are fixed strings and only the text comes from IMessages, which is passed in
        /// rather than resolved here.
        /// </summary>
        public void BindDisplayResolutionValues(IMessages messages, List<IDisplayAdminResolutionValues> displayResolutionModeValues)
        {
            DisplayAdminResolutionValues setupAdminLanguageModeValuesFullScreen = new DisplayAdminResolutionValues { displayResolutionValues = "Full Screen", displayResolutionText = messages.getMessage("FullScreen") };
            displayResolutionModeValues.Add(setupAdminLanguageModeValuesFullScreen);

            DisplayAdminResolutionValues setupAdminLanguageModeValuesWindow = new DisplayAdminResolutionValues { displayResolutionValues = "Window", displayResolutionText = messages.getMessage("Window") };
            displayResolutionModeValues.Add(setupAdminLanguageModeValuesWindow);
        }
    }
}
