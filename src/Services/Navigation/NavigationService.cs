using System;
using GalviRex.Core;

namespace GalviRex.Services.Navigation
{
    public class NavigationService : ObservableObject, INavigationService
    {
        private readonly Func<Type, ViewModel> _viewModelFactory;
        private ViewModel _currentView;

        public NavigationService(Func<Type, ViewModel> viewModelFactory)
        {
            _viewModelFactory = viewModelFactory;
        }

        public ViewModel CurrentView
        {
            get => _currentView;
            private set
            {
                _currentView = value;
                OnPropertyChanged();
            }
        }

        public void NavigateTo<TViewModel>() where TViewModel : ViewModel
        {
            // The view models unsubscribe from the services in Dispose, so the one left is
            // disposed before the next one is created.
            (CurrentView as IDisposable)?.Dispose();
            CurrentView = _viewModelFactory(typeof(TViewModel));
        }
    }
}
