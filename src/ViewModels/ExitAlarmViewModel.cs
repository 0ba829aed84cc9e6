/*
 * Loads the signed-in tenant's open positions from the web API and exposes them as a bindable
 * collection. The load is fire-and-forget. The constructor returns with an empty collection, and
 * the setter swaps in the filled one later, raising PropertyChanged so the view rebinds.
 */
using System;
using System.Collections.ObjectModel;
using GalviRex.Core;
using GalviRex.Models;
using GalviRex.Services;

namespace GalviRex.ViewModels
{
    public class ExitAlarmViewModel : ViewModel
    {
        private ObservableCollection<OpenPosition> _openPositions = new ObservableCollection<OpenPosition>();

        public ExitAlarmViewModel()
        {
            // Created after login, so the ApiService sends the stored token.
            LoadOpenPositions();
        }

        public ObservableCollection<OpenPosition> OpenPositions
        {
            get => _openPositions;
            set
            {
                if (_openPositions != value)
                {
                    _openPositions = value;
                    OnPropertyChanged(nameof(OpenPositions));
                }
            }
        }

        private async void LoadOpenPositions()
        {
            // Any exception thrown while loading is caught and dropped, so a failed load also
            // leaves the list empty.
            try
            {
                var openPositions = await new ApiService(UserService.GetCurrentTenantId()).GetOpenPositionsAsync();
                // A null result, a non-success status, leaves the list empty.
                if (openPositions != null)
                {
                    OpenPositions = new ObservableCollection<OpenPosition>(openPositions);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
