/*
 * Supplies three remediation choices whose values are the strings "0", "1" and "2", each paired
 * with localised text for the matching number word.
 */
using System.Collections.Generic;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.Display.Model
{
    class DisplayRemediationValues : IDisplayRemediationValues
    {
        public string displayRemediationValue { get; set; }
        public string displayRemediationText { get; set; }

        /// <summary>
        /// IMessages is resolved from the container on each call. The three entries are appended in
        /// ascending order to the caller's list, which is never cleared, so repeated calls add
        /// duplicates.
        /// </summary>
        public void BindRemediationValues(IContainerProvider containerProvider, List<IDisplayRemediationValues> displayRemediationValues)
        {
            IMessages messages = containerProvider.Resolve<IMessages>();
            DisplayRemediationValues setupRemediationValuesZero = new DisplayRemediationValues { displayRemediationValue = "0", displayRemediationText = messages.getMessage("Zero") };
            displayRemediationValues.Add(setupRemediationValuesZero);

            DisplayRemediationValues setupRemediationValuesOne = new DisplayRemediationValues { displayRemediationValue = "1", displayRemediationText = messages.getMessage("One") };
            displayRemediationValues.Add(setupRemediationValuesOne);

            DisplayRemediationValues setupRemediationValuesTwo = new DisplayRemediationValues { displayRemediationValue = "2", displayRemediationText = messages.getMessage("Two") };
            displayRemediationValues.Add(setupRemediationValuesTwo);
        }
    }
}
