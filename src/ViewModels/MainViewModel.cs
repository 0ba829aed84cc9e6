/*
 * Root view model that holds the navigation service and, as soon as it is constructed, asks it to
 * show the login view model first.
 */
using GalviRex.Services.Navigation;
using GalviRex.Core;

namespace GalviRex.ViewModels
{
    public class MainViewModel : ViewModel
    {
        private INavigationService _navigation;

        public INavigationService Navigation
        {
            get => _navigation;
            set
            {
                _navigation = value;
                OnPropertyChanged(nameof(Navigation));
            }
        }

        public MainViewModel(INavigationService navigation)
        {
            _navigation = navigation;
            Navigation.NavigateTo<LoginViewModel>();

        }
    }
}
