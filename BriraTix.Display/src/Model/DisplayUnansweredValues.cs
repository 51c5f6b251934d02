/*
 * Supplies four choices for the unanswered display, pairing the fixed values ids, names, remotes
 * and remotes_names with localised text.
 */
using System.Collections.Generic;
using BriraTix.Core.Interface;

namespace BriraTix.Display.Model
{
    class DisplayUnansweredValues : IDisplayUnansweredValues
    {
        public string displayUnansweredValue { get; set; }
        public string displayUnansweredText { get; set; }

        /// <summary>
        /// Appends to the caller's list in the order shown without clearing it; IMessages is passed
        /// in rather than resolved.
        /// </summary>
        public void BindUnansweredValues(IMessages messages, List<IDisplayUnansweredValues> displayUnansweredValues)
        {
            DisplayUnansweredValues setupUnanswered = new DisplayUnansweredValues { displayUnansweredValue = "ids", displayUnansweredText = messages.getMessage("UserID") };
            displayUnansweredValues.Add(setupUnanswered);

            // The variable is reused, but each assignment creates a new object, so the list ends
            // up with four distinct entries rather than four references to one object.
            setupUnanswered = new DisplayUnansweredValues { displayUnansweredValue = "names", displayUnansweredText = messages.getMessage("UserName") };
            displayUnansweredValues.Add(setupUnanswered);

            setupUnanswered = new DisplayUnansweredValues { displayUnansweredValue = "remotes", displayUnansweredText = messages.getMessage("RemoteNumber") };
            displayUnansweredValues.Add(setupUnanswered);

            setupUnanswered = new DisplayUnansweredValues { displayUnansweredValue = "remotes_names", displayUnansweredText = messages.getMessage("RemoteNumberAndName") };
            displayUnansweredValues.Add(setupUnanswered);
        }
    }
}
