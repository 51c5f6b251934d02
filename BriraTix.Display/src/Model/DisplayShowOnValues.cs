/*
 * Lists the monitors that Windows Forms reports, as choices for where the display is shown.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.Display.Model
{
    class DisplayShowOnValues : IDisplayShowOnValues
    {
        public string displayShowOnValue { get; set; }
        public string displayShowOnText { get; set; }

        public void BindShowOnValues(IContainerProvider containerProvider, List<IDisplayShowOnValues> displayShowOnValues)
        {
            // Adds one entry per screen in Screen.AllScreens order, with the device name as both
            // value and text; on a single-monitor machine the list gains exactly one entry.
            foreach (var display in Screen.AllScreens)
            {
                DisplayShowOnValues setupShowOnValues = new DisplayShowOnValues { displayShowOnValue = display.DeviceName, displayShowOnText = display.DeviceName };
                displayShowOnValues.Add(setupShowOnValues);
            }
        }
    }
}
