using System.ComponentModel;

namespace Sollalin.ViewModels
{
    /// <summary>
    /// Base of the view models and of Ticket: raises PropertyChanged for the bindings.
    /// </summary>
    public class ViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        bool _isLoading;
        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                HandlePropertyChanged("IsLoading");
            }
        }

        public void HandlePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
