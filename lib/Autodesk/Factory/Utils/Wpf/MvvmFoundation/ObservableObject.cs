using System.ComponentModel;

namespace Autodesk.Factory.Utils.Wpf.MvvmFoundation
{
    /// <summary>The base of the view models: tells its views when one of its properties changes.</summary>
    public abstract class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
