using System;
using BriraTix.Core.Infrastructure;

namespace BriraTix.Remotes.Model
{
    /// <summary>
    /// What one remote screen (add, identify, remove, RF channel test) shows: its headline, message,
    /// image, background colour (a colour name, or "Visible"/"Hidden" on the identify screen), the
    /// remote number shown or chosen, the free numbers to choose from, and whether its buttons are
    /// enabled. The models set it from their timer threads; the screens bind to it.
    /// </summary>
    public class DisplayData : ObservableObject
    {
        private string _headline;
        private string _message;
        private string _image;
        private string _backgroundColor;
        private bool _buttonEnable;
        private string _remoteID;
        private MTObservableCollection<string> _remoteList;

        /// <summary>
        /// Raised when ButtonEnable changes, so commands can re-query CanExecute.
        /// </summary>
        public event EventHandler ButtonEnableChanged;

        public string Headline
        {
            get { return _headline; }
            set { _headline = value; RaisePropertyChanged(nameof(Headline)); }
        }

        public string Message
        {
            get { return _message; }
            set { _message = value; RaisePropertyChanged(nameof(Message)); }
        }

        public string Image
        {
            get { return _image; }
            set { _image = value; RaisePropertyChanged(nameof(Image)); }
        }

        public string BackgroundColor
        {
            get { return _backgroundColor; }
            set { _backgroundColor = value; RaisePropertyChanged(nameof(BackgroundColor)); }
        }

        public bool ButtonEnable
        {
            get { return _buttonEnable; }
            set
            {
                if (_buttonEnable == value) return;
                _buttonEnable = value;
                RaisePropertyChanged(nameof(ButtonEnable));
                ButtonEnableChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public string RemoteID
        {
            get { return _remoteID; }
            set { _remoteID = value; RaisePropertyChanged(nameof(RemoteID)); }
        }

        public MTObservableCollection<string> RemoteList
        {
            get { return _remoteList; }
            set { _remoteList = value; RaisePropertyChanged(nameof(RemoteList)); }
        }
    }
}
