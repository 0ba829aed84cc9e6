/*
 * Small view model with its own TwsService that connects when ConnectCommand runs and reports the
 * outcome in StatusMessage.
 */
using System;
using System.Windows.Input;
using GalviRex.Services;
using System.Runtime.CompilerServices;
using GalviRex.Core;
using GalaSoft.MvvmLight.Command;

namespace GalviRex.ViewModels
{
    public class TwsViewModel : ViewModel
    {
        private TwsService _twsService;
        private string _statusMessage;

        public TwsViewModel()
        {
            // Each instance creates its own service, separate from the one PostLoginViewModel
            // creates.
            _twsService = new TwsService();
            ConnectCommand = new RelayCommand(ConnectToTws);
        }

        public ICommand ConnectCommand { get; }
        public string StatusMessage
        {
            get => _statusMessage;
            set
            {
                _statusMessage = value;
                OnPropertyChanged(nameof(StatusMessage));
            }
        }

        private void ConnectToTws()
        {
            try
            {
                // Connect reports a refused connection through an event, not an exception, so the
                // status is read from IsConnected once Connect returns.
                _twsService.Connect();
                // Example: a refused connection leaves IsConnected false and shows "Failed to
                // connect to TWS", while a thrown exception shows its message after "Failed to
                // connect:".
                StatusMessage = _twsService.IsConnected ? "Connected to TWS!" : "Failed to connect to TWS";
            }
            catch (Exception ex)
            {
                // Handle connection error, e.g. update StatusMessage
                StatusMessage = $"Failed to connect: {ex.Message}";
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// StatusMessage publishes its changes through this method and the PropertyChanged event
        /// declared in this class.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
