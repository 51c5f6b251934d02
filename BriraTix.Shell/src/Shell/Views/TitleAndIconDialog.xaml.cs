using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using BriraTix.Core.Infrastructure;

namespace BriraTix.Shell.Views
{
    /// <summary>
    /// The dialog MessageBoxEvent asks for: a window title and icon, a message title and text, and one
    /// button per entry of the given captions, each answering its result.
    /// </summary>
    public partial class TitleAndIconDialog : Window
    {
        private CustomMessageBoxResult? _result;

        public TitleAndIconDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the dialog modally over the main window; the result of the button pressed, or null
        /// when the dialog is closed without one.
        /// </summary>
        public CustomMessageBoxResult? ShowModal(string windowTitle, string messageTitle, string messageText,
            CustomMessageBoxIcon? icon, CustomMessageBoxIcon? windowIcon, Dictionary<string, CustomMessageBoxResult> buttons)
        {
            Title = windowTitle ?? string.Empty;
            MessageTitle.Text = messageTitle;
            MessageTitle.Visibility = string.IsNullOrEmpty(messageTitle) ? Visibility.Collapsed : Visibility.Visible;
            MessageText.Text = messageText;
            MessageImage.Source = WPFMessageBoxWindow.IconImage(SystemIcon(icon ?? windowIcon));
            if (windowIcon != null)
            {
                Icon = WPFMessageBoxWindow.IconImage(SystemIcon(windowIcon));
            }
            foreach (var button in buttons ?? new Dictionary<string, CustomMessageBoxResult>())
            {
                var choice = new Button { Content = button.Key, MinWidth = 80, Margin = new Thickness(8, 0, 0, 0) };
                choice.Click += (s, e) =>
                {
                    _result = button.Value;
                    Close();
                };
                ButtonPanel.Children.Add(choice);
            }

            var mainWindow = Application.Current?.MainWindow;
            if (mainWindow != null && mainWindow != this && mainWindow.IsLoaded)
            {
                Owner = mainWindow;
            }
            else
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            ShowDialog();
            return _result;
        }

        private static Icon SystemIcon(CustomMessageBoxIcon? icon)
        {
            return icon switch
            {
                CustomMessageBoxIcon.Error or CustomMessageBoxIcon.UpdateRed => SystemIcons.Error,
                CustomMessageBoxIcon.Information or CustomMessageBoxIcon.UpdateGreen => SystemIcons.Information,
                CustomMessageBoxIcon.Question => SystemIcons.Question,
                CustomMessageBoxIcon.Warning => SystemIcons.Warning,
                _ => null
            };
        }
    }
}
