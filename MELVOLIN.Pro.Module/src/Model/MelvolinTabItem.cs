/*
 * Holds the header text, header image and view for one tab. It raises PropertyChanged when the
 * header text or image changes, so a bound WPF view can refresh. Setting the view raises no
 * notification.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using MELVOLIN.WPF.UI.View;

namespace MELVOLIN.Pro.Module.Model
{
    public class MelvolinTabItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts empty rather than null.
        /// </summary>
        private string _header = string.Empty;
        private ImageSource _headerImage;

        public string Header
        {
            get => _header;
            set
            {
                _header = value;
                OnPropertyChanged();
            }
        }

        public ImageSource HeaderImage
        {
            get => _headerImage;
            set
            {
                _headerImage = value;
                OnPropertyChanged();
            }
        }

        public MelvolinUserControl MelvolinView { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling property's name. The setters raise the event on
        /// every assignment, even when the value is unchanged.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
