/*
 * Opens the bar chart as a fixed-size modal window that shows BarChartView over the shared player
 * view model. The window is owned by the player window if that window is loaded, and by the active
 * window otherwise. A one-shot handler on CloseBarChartViewEvent closes the window from the view
 * model side. Whichever way the window closes, its Closed handler stops the bar chart timer.
 */
using System;
using System.Linq;
using System.Windows;
using BriraTix.Core.Interface;
using BriraTix.Player.View;

namespace BriraTix.Player.Commands
{
    public class BarChartViewCommand : IBarChartViewCommand
    {
        private readonly IPlayerViewModel _viewModel;

        public bool CanExecute(object param)
        {
            return true;
        }

        public BarChartViewCommand(IPlayerViewModel vm)
        {
                _viewModel = vm;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object param)
        {
            var win = new Window
            {
                Content = new BarChartView(_viewModel),
                Width = 405,
                Height = 400,
                ResizeMode = ResizeMode.NoResize,
                WindowStyle = WindowStyle.SingleBorderWindow,
                Name = "BarChart"
            };

            // SingleOrDefault gives a null owner when no window is active, and it throws if more
            // than one window reports IsActive.
            win.Owner = _viewModel.PlayerWindow != null && _viewModel.PlayerWindow.IsLoaded
                ? _viewModel.PlayerWindow
                : Application.Current.Windows.Cast<Window>().SingleOrDefault(x => x.IsActive);

            win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            win.Closed += win_Closed;

            // The handler removes itself before closing, so a later CloseBarChartViewEvent does not
            // reach this closed chart.
            EventHandler handler = null;
            handler = delegate
            {
                _viewModel.CloseBarChartViewEvent -= handler;
                if (win != null) win.Close();
            };
            _viewModel.CloseBarChartViewEvent += handler;

            // The close timer has to start before ShowDialog, because ShowDialog blocks until the
            // window is closed. Started after it, the timer would only run once the chart was
            // already gone.
            if (_viewModel.AutoClosed)
            {
                _viewModel.StartCloseTimer();
                win.ShowDialog();
            }
            else
                win.ShowDialog();
        }

        /// <summary>
        /// Closed fires for every kind of close (the user, the timer-driven event or the owner), so
        /// the bar chart timer is stopped in each case.
        /// </summary>
        private void win_Closed(object sender, EventArgs e)
        {
            _viewModel.StopBarChartTimer();
        }
    }
}
