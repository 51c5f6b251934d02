/*
 * A worksite-selection control that passes its save, search, sort and toggle events to the view
 * model, along with the sort arrow element where the view model needs it. After loading, it
 * subscribes to the host window's Closed event so the view model runs its website-selection step
 * once the window has closed. The close button and any other way of closing both reach that step.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BriraTix.Core.Interface;

namespace BriraTix.EvviVan.View
{
    public partial class WorksiteSelectionView : UserControl
    {
        public WorksiteSelectionView(IWorksiteSelectionViewViewModel vm)
        {
            InitializeComponent();

            DataContext = vm;

            ((IWorksiteSelectionViewViewModel)DataContext).SetArrow(arrowSortPath);

            // In the constructor the control is not yet in a window's visual tree, so
            // Window.GetWindow would return null. The lookup therefore waits for Loaded.
            Loaded += WorksiteSelectionViewLoaded;

        }

        /// <summary>
        /// The saved flag is set before OnSaveSelected runs, so that call already sees the flag as
        /// true.
        /// </summary>
        private void OnSaveButtonClick(object sender, RoutedEventArgs e)
        {
            (DataContext as IWorksiteSelectionViewViewModel).SetSaveSelected(true);

            (DataContext as IWorksiteSelectionViewViewModel).OnSaveSelected();
   
        }

        private void onSearchBoxTextChanged(object sender, RoutedEventArgs e)
        {
            (DataContext as IWorksiteSelectionViewViewModel).FilterList(searchBox.Text);
        }

        private void onSortButtonClicked(object sender, RoutedEventArgs e)
        {
            (DataContext as IWorksiteSelectionViewViewModel).SortAscendSelected(arrowSortPath);
        }

        private void Worksite_Toggled(object sender, RoutedEventArgs e)
        {
            (DataContext as IWorksiteSelectionViewViewModel).CheckAnyWorksiteSelected();
        }

        private void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            // Closing the window raises Closed, which reaches OnClosed through the subscription
            // made on load.
            Window.GetWindow(this).Close();
        }

        private void WorksiteSelectionViewLoaded(object sender, RoutedEventArgs e)
        {
            var parentWindow = Window.GetWindow(this);
            // If the control is not hosted in a Window, nothing subscribes, and
            // ExecuteWebsiteSelection is never called.
            if (parentWindow != null)
            {
                parentWindow.Closed += OnClosed;
            }
        }

        private void OnClosed(object sender, EventArgs e)
        {
            (DataContext as IWorksiteSelectionViewViewModel).ExecuteWebsiteSelection();
        }

    }
}
