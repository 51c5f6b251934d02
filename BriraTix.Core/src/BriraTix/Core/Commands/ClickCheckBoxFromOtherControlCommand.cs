using System;
using System.Windows.Controls;
using BriraTix.Core.Interface;

namespace BriraTix.Core.Commands
{
    /// <summary>
    /// A click on a label ticks or clears the check box passed as the parameter. Any other
    /// parameter is ignored.
    /// </summary>
    public class ClickCheckBoxFromOtherControlCommand : IClickCheckBoxFromOtherControlCommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            if (parameter is CheckBox checkBox && checkBox.IsEnabled)
            {
                checkBox.IsChecked = checkBox.IsChecked != true;
            }
        }
    }
}
