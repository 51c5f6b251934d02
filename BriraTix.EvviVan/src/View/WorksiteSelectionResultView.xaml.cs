/*
 * A result window that, while open, disables and dims the application's main window and keeps
 * itself on top. When it closes, it restores the main window and asks its view model to run the
 * settings-view command.
 */
using BriraTix.EvviVan.ViewModel;
using BriraTix.Core.Interface;
using Prism.Ioc;
using System;
using System.Windows;


namespace BriraTix.EvviVan.View
{
    public partial class WorksiteSelectionResultView : Window
    {
        public WorksiteSelectionResultView(IWorksiteSelectionResultViewModel vm)
        {
            InitializeComponent();
            this.DataContext = vm;  // Set the DataContext for XAML binding

            // The main window is re-enabled in this handler, so it runs however this window
            // closes, including through the close button.
            this.Closing += WorkSiteResultView_Closing;
            WorkSiteResultView_Opening();
        }

        private void WorkSiteResultView_Opening()
        {
            Window parentWindow = Application.Current.MainWindow;
            parentWindow.IsEnabled = false;
            // The main window is dimmed to 40% opacity while this window is open, and the closing
            // handler sets it back to full opacity.
            parentWindow.Opacity = Convert.ToDouble(0.4);
            this.Topmost = true;
        }

        private void WorkSiteResultView_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Window parentWindow = Application.Current.MainWindow;
            parentWindow.IsEnabled = true;
            parentWindow.Opacity = Convert.ToDouble(1);
            this.Topmost = false;
            (DataContext as IWorksiteSelectionResultViewModel).ExecuteAlchemyManagerSettingsViewCommand();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
