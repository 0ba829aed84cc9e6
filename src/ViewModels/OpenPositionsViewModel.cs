/*
 * Keeps a UI-bound collection of positions in step with position events from TwsService. The
 * constructor connects the service if needed and subscribes. Each event is run on the UI thread,
 * where a dictionary keyed by instrument and account decides whether to update a stored Position
 * in place or add the new one. The dictionary and the collection hold the same Position objects.
 * Dispose unsubscribes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using GalviRex.Core;
using GalviRex.Models;
using GalviRex.Services;


namespace GalviRex.ViewModels
{
    public class OpenPositionsViewModel : ViewModel, IDisposable
    {
        private readonly TwsService _twsService;
        private ObservableCollection<Position> _openPositions = new ObservableCollection<Position>();
        private readonly Dictionary<string, Position> _positionsDictionary = new Dictionary<string, Position>();

        public OpenPositionsViewModel(TwsService twsService)
        {
            _twsService = twsService;

            if (!_twsService.IsConnected)
            {
                _twsService.Connect();
            }

            _twsService.PositionReceived += OnPositionReceived;
        }

        private void OnPositionReceived(string account, Position newPosition)
        {
            // Example: instrument AAPL in account U1 gives key "AAPL_U1"; the same instrument in
            // another account becomes a separate row.
            string uniqueIdentifier = $"{newPosition.FinInstr}_{account}";
            // The dictionary and the ObservableCollection are only touched inside this delegate on
            // the UI thread, and Invoke blocks the raising thread until it has run.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (_positionsDictionary.TryGetValue(uniqueIdentifier, out var existingPosition))
                {
                    // Update the existing position
                    existingPosition.Pos = newPosition.Pos;
                    // The stored object stays in the collection, so its row only shows these new
                    // values if Position raises change notifications.
                    existingPosition.MktVl = newPosition.MktVl;
                    existingPosition.UnrlzdPL = newPosition.UnrlzdPL;
                    existingPosition.RlzdPL = newPosition.RlzdPL;
                    existingPosition.Last = newPosition.Last;
                }
                else
                {
                    // Add the new position
                    OpenPositions.Add(newPosition);
                    // Adding to both keeps later events for this key on the update path.
                    _positionsDictionary[uniqueIdentifier] = newPosition;

                }
            });
        }

        public ObservableCollection<Position> OpenPositions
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

        

        public void Dispose()
        {
            _twsService.PositionReceived -= OnPositionReceived;
        }
    }
}
