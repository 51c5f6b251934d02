using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Prism.Ioc;

namespace BriraTix.Shell.Views
{
    /// <summary>
    /// The player's message box: the text, its icon and the buttons of a MessageBoxButton choice.
    /// </summary>
    public partial class WPFMessageBoxWindow : Window
    {
        private MessageBoxResult _result;

        public WPFMessageBoxWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the box modally once setOwner has given it its owner. Closed without a choice, it
        /// answers as the system box does: OK for an OK box, Cancel where there is a Cancel button,
        /// else defaultResult.
        /// </summary>
        public static MessageBoxResult Show(Action<Window> setOwner, string messageBoxText, string caption, MessageBoxButton button,
            MessageBoxImage icon, MessageBoxResult defaultResult, MessageBoxOptions options, IContainerProvider containerProvider)
        {
            var window = new WPFMessageBoxWindow { Title = caption ?? string.Empty };
            window.MessageText.Text = messageBoxText;
            window.MessageImage.Source = IconImage(icon switch
            {
                MessageBoxImage.Error => SystemIcons.Error,
                MessageBoxImage.Warning => SystemIcons.Warning,
                MessageBoxImage.Question => SystemIcons.Question,
                MessageBoxImage.Information => SystemIcons.Information,
                _ => null
            });
            var results = button switch
            {
                MessageBoxButton.OKCancel => new[] { MessageBoxResult.OK, MessageBoxResult.Cancel },
                MessageBoxButton.YesNo => new[] { MessageBoxResult.Yes, MessageBoxResult.No },
                MessageBoxButton.YesNoCancel => new[] { MessageBoxResult.Yes, MessageBoxResult.No, MessageBoxResult.Cancel },
                _ => new[] { MessageBoxResult.OK }
            };
            window._result = button == MessageBoxButton.OK ? MessageBoxResult.OK
                : Array.IndexOf(results, MessageBoxResult.Cancel) >= 0 ? MessageBoxResult.Cancel : defaultResult;
            foreach (var result in results)
            {
                var choice = new Button { Content = result.ToString(), MinWidth = 80, Margin = new Thickness(8, 0, 0, 0), IsDefault = result == defaultResult, IsCancel = result == MessageBoxResult.Cancel };
                choice.Click += (s, e) =>
                {
                    window._result = result;
                    window.Close();
                };
                window.ButtonPanel.Children.Add(choice);
            }

            setOwner(window);
            if (window.Owner == null)
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                window.Topmost = (options & MessageBoxOptions.DefaultDesktopOnly) != 0 || (options & MessageBoxOptions.ServiceNotification) != 0;
            }
            window.ShowDialog();
            return window._result;
        }

        /// <summary>
        /// The system icon as a WPF image; null for none.
        /// </summary>
        internal static ImageSource IconImage(Icon icon)
        {
            return icon == null ? null : Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }
    }
}
