using System.Windows;
using System.Windows.Controls;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;

namespace BriraTix.Modes.View
{
    /// <summary>
    /// Interaction logic for GBT.xaml
    /// </summary>
    public partial class GBT : UserControl 
    {
        /// <summary>
        /// Logger
        /// </summary>
        public ICustomLogger _customLogger;
        public IMessages MsgFile;
        public IQuatetroConfig quatetroConfig;

        /// <summary>
        /// Used when the view model is injected; it becomes the DataContext for every binding in
        /// the shell.
        /// </summary>
        public GBT(IGBTViewModel gbtViewModel)
        {
            InitializeComponent();
            DataContext = gbtViewModel;
        }

        /// <summary>
        /// Leaves DataContext unset, so bindings resolve only once something assigns it.
        /// </summary>
        public GBT()
        {    
            InitializeComponent();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The back step looks up the main content region, which exists once this view is in the shell.
            BackButton.GetBindingExpression(Button.CommandProperty)?.UpdateTarget();
        }
    }
}
