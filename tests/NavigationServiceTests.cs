/*
 * Checks that NavigateTo disposes the view model being left and publishes the new one. It uses a
 * factory that returns a prepared disposable instance for its own type and a new TwsViewModel for
 * any other type.
 */
using System;
using GalviRex.Core;
using GalviRex.Services.Navigation;
using GalviRex.ViewModels;
using Xunit;

namespace Tests
{
    public class NavigationServiceTests
    {
        private class DisposableViewModel : ViewModel, IDisposable
        {
            public bool Disposed { get; private set; }

            public void Dispose() => Disposed = true;
        }

        [Fact]
        public void NavigateToDisposesTheCurrentViewModelAndShowsTheNextOne()
        {
            var first = new DisposableViewModel();
            var navigation = new NavigationService(type => type == typeof(DisposableViewModel) ? first : new TwsViewModel());
            navigation.NavigateTo<DisposableViewModel>();

            navigation.NavigateTo<TwsViewModel>();

            Assert.True(first.Disposed);
            Assert.IsType<TwsViewModel>(navigation.CurrentView);
        }
    }
}
