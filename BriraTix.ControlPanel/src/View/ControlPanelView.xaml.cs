/*
 * Code-behind that loads the control panel XAML and sets the injected view model as its data
 * context. Any mouse-down on the control sounds a system beep.
 */
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Prism.Ioc;
using System;
using System.Windows;
using System.Windows.Controls;


namespace BriraTix.ControlPanel.View
{
    /// <summary>
    /// Interaction logic for ControlPanelView.xaml
    /// </summary>
    public partial class ControlPanelView : UserControl
    {
         public ControlPanelView(IControlPanelViewModel  viewmodel, IContainerProvider containerProvider)
        {
            InitializeComponent();
            // Every binding in the XAML resolves against this view model.
            DataContext = viewmodel;
        }
        private void UserControl_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Console.Beep();
        }
    }
}
