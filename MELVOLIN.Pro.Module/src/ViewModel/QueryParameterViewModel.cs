/*
 * A bindable named value with an enabled flag, as built for each Open311 service type.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace MELVOLIN.Pro.Module.ViewModel
{
    /// <summary>
    /// TValue is the type of the parameter value; the Open311 query view model uses string service
    /// codes.
    /// </summary>
    internal class QueryParameterViewModel<TValue> : INotifyPropertyChanged
    {
        private bool _enabled;
        private string _name;
        private TValue _value;

        public bool Enabled
        {
            get => _enabled;
            set
            {
                // The setters have no equality check, so every assignment raises PropertyChanged,
                // even when the value is unchanged.
                _enabled = value;
                OnPropertyChanged();
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChanged();
            }
        }

        public TValue Value
        {
            get => _value;
            set
            {
                _value = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
