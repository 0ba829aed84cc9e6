/*
 * Base for bindable objects: OnPropertyChanged raises PropertyChanged and takes the calling
 * member's name when none is passed.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace GalviRex.Core
{
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
