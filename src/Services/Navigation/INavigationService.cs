/*
 * Switches the shown view model by its type and exposes the one shown now.
 */
using GalviRex.Core;

namespace GalviRex.Services.Navigation
{
    public interface INavigationService
    {
        ViewModel CurrentView { get; }

        void NavigateTo<TViewModel>() where TViewModel : ViewModel;
    }
}
