/*
 * Builds a borderless, hand-cursor WPF button whose content stacks a 48x48 icon above a heading,
 * with a styled tooltip and the given command; callers place the public button into their own
 * layout.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace BriraTix.ControlPanel
{
    public class AdminIcons
    {
        /// <summary>
        /// Set by the constructor and exposed so the caller can add it to a visual tree.
        /// </summary>
        public Button myButton1;
        public AdminIcons(string icon, string heading, string tooltip, ICommand del)
        {
            StackPanel panel = new StackPanel()
            {
                Background = Brushes.Transparent,
                Orientation = Orientation.Vertical,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                VerticalAlignment = System.Windows.VerticalAlignment.Stretch,
            };

            Image image = new Image();
            BitmapImage logo = new BitmapImage();
            // BitmapImage properties such as UriSource can only be set between BeginInit and
            // EndInit, and the image loads from the relative path once EndInit runs.
            logo.BeginInit();
            logo.UriSource = new System.Uri(icon, System.UriKind.Relative);
            logo.EndInit();
            image.Source = logo;
            image.Width = 48;
            image.Height = 48;
            panel.Children.Add(image);

            // FindResource throws if the named style is missing from application resources, so all
            // three style keys must exist before construction.
            TextBlock textblock = new TextBlock() { Text = heading, Style = (System.Windows.Style)System.Windows.Application.Current.FindResource("ControlpanelIconTextBlockStyle") };
            panel.Children.Add(textblock);

            myButton1 = new Button() { Cursor = Cursors.Hand, Style = (System.Windows.Style)System.Windows.Application.Current.FindResource("ControlButtonNoBorder") };


            ToolTip tooltipCP = new ToolTip { Content = tooltip, Style = (System.Windows.Style)System.Windows.Application.Current.FindResource("TooltipStyle") };
            myButton1.ToolTip = tooltipCP;
            myButton1.Content = panel;
            myButton1.Command = del;


        }
    }
}
