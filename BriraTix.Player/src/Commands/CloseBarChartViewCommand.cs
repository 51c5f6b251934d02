/*
 * Command that passes the request to close the bar chart to the player view model. CanExecute is
 * always true, and how the window actually closes is left to the view model.
 */
using System;
using BriraTix.Core.Interface;

namespace BriraTix.Player.Commands
{
    public class CloseBarChartViewCommand : ICloseBarChartViewCommand
    {
        private readonly IPlayerViewModel _viewModel;

        public bool CanExecute(object param)
        {
            return true;
        }


        public CloseBarChartViewCommand(IPlayerViewModel vm)
        {
            _viewModel = vm;
        }


        public event EventHandler CanExecuteChanged;


        public void Execute(object param)
        {
            _viewModel.CloseBarChartView();
        }
    }
}
