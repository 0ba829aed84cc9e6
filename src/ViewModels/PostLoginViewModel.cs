/*
 * Drives the screen shown after login: it creates its own TwsService, connects and disconnects it
 * on command, and turns connection progress into a status text and an indicator brush. Connection
 * results arrive through the service's ServiceConnected and ServiceConnectionError events and are
 * run on the UI thread. Setting TwsConnectionStatus raises PropertyChanged, which this class
 * listens to itself, so the brush is recomputed from the status string. A successful connection
 * requests open positions and then navigates to the open positions view. Other commands navigate
 * to the exit alarm and transaction views.
 */
using GalaSoft.MvvmLight.Command;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json.Linq;
using GalviRex.Core;
using GalviRex.Services;
using GalviRex.Services.Navigation;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace GalviRex.ViewModels
{
    #region Class Definition

    /// <summary>
    /// Defines the <see cref="PostLoginViewModel" />.
    /// </summary>
    public class PostLoginViewModel : ViewModel, IDisposable
    {
        #region Fields

        /// <summary>
        /// Defines the _navigation.
        /// </summary>
        private INavigationService _navigation;

        /// <summary>
        /// Defines the _twsStatusIndicatorColor.
        /// </summary>
        private SolidColorBrush _twsStatusIndicatorColor;

        /// <summary>
        /// Defines the _twsService.
        /// </summary>
        private TwsService _twsService;

        /// <summary>
        /// Defines the _twsConnectionStatus.
        /// </summary>
        private string _twsConnectionStatus;

        /// <summary>
        /// Defines the _isConnecting.
        /// </summary>
        private bool _isConnecting;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets or sets the Navigation.
        /// </summary>
        public INavigationService Navigation
        {
            get => _navigation;
            set
            {
                _navigation = value;
                OnPropertyChanged(nameof(Navigation));
            }
        }

        /// <summary>
        /// Gets or sets the TwsStatusIndicatorColor.
        /// </summary>
        public SolidColorBrush TwsStatusIndicatorColor
        {
            get => _twsStatusIndicatorColor;
            set
            {
                _twsStatusIndicatorColor = value;
                OnPropertyChanged(nameof(TwsStatusIndicatorColor));
            }
        }

        /// <summary>
        /// Raised from OnTwsConnected after open positions are requested; the constructor wires it
        /// to navigation.
        /// </summary>
        public event Action TwsSuccessfullyConnected;

        public ICommand DisplayLastTransactionsCommand { get; private set; }

        /// <summary>
        /// Gets the DisconnectCommand.
        /// </summary>
        public ICommand DisconnectCommand { get; }

        /// <summary>
        /// Gets or sets the TwsConnectionStatus.
        /// </summary>
        public string TwsConnectionStatus
        {
            get => _twsConnectionStatus;
            set
            {
                // Equal values raise no PropertyChanged, so setting the same status twice does not
                // recolour the indicator.
                if (_twsConnectionStatus != value)
                {
                    _twsConnectionStatus = value;
                    OnPropertyChanged(nameof(TwsConnectionStatus));
                }
            }
        }

        /// <summary>
        /// Gets the ConnectToTwsCommand.
        /// </summary>
        public ICommand ConnectToTwsCommand { get; }

        /// <summary>
        /// Gets the OpenWebAppOpenPositionsButtonCommand.
        /// </summary>
        public ICommand OpenWebAppOpenPositionsButtonCommand { get; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PostLoginViewModel"/> class.
        /// </summary>
        /// <param name="navigation">The navigation<see cref="INavigationService"/>.</param>
        public PostLoginViewModel(INavigationService navigation)
        {
            _navigation = navigation;
            // Each instance creates its own TwsService, and TwsServiceInstance exposes it to other
            // code.
            _twsService = new TwsService();

            ConnectToTwsCommand = new RelayCommand(ConnectToTws);
            OpenWebAppOpenPositionsButtonCommand = new RelayCommand(() => Navigation.NavigateTo<ExitAlarmViewModel>());
            _twsService.ServiceConnected += OnTwsConnected;
            _twsService.ServiceConnectionError += OnTwsConnectionError;
            DisconnectCommand = new RelayCommand(DisconnectFromTws);
            DisplayLastTransactionsCommand = new RelayCommand(DisplayLastTransactions);
            // This self-subscription ties the indicator colour to TwsConnectionStatus; any change
            // to the status text recolours it.
            this.PropertyChanged += ViewModel_PropertyChanged;
            TwsSuccessfullyConnected += () => Navigation.NavigateTo<OpenPositionsViewModel>();
            RequestNavigateToTransactions += () => Navigation.NavigateTo<TransactionViewModel>();
        }

        public event Action RequestNavigateToTransactions;

        private void DisplayLastTransactions()
        {
            RequestNavigateToTransactions?.Invoke();
        }

        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(TwsConnectionStatus))
            {
                UpdateTwsStatusIndicator();
            }
        }

        private void UpdateTwsStatusIndicator()
        {
            // Colours are chosen by exact text, so the strings here must match those set in
            // ConnectToTws and the event handlers. Example: "Failed to connect to TWS: timeout"
            // matches the StartsWith case and turns red, while the catch text "Error while
            // connecting: ..." falls to default and becomes transparent.
            switch (TwsConnectionStatus)
            {
                case "Connecting to TWS":
                    TwsStatusIndicatorColor = new SolidColorBrush(Colors.Yellow);
                    break;
                case "Connected to TWS":
                    TwsStatusIndicatorColor = new SolidColorBrush(Colors.Green);
                    break;
                case string status when status.StartsWith("Failed to connect to TWS"):
                    TwsStatusIndicatorColor = new SolidColorBrush(Colors.Red);
                    break;
                default:
                    TwsStatusIndicatorColor = new SolidColorBrush(Colors.Transparent);
                    break;
            }
        }

        #endregion Constructors

        /// <summary>
        /// Gets the TwsServiceInstance.
        /// </summary>
        public TwsService TwsServiceInstance => _twsService;

        #region Methods

        /// <summary>
        /// The ConnectToTws.
        /// </summary>
        private void ConnectToTws()
        {
            // Ignores repeated clicks while a connect is pending. The flag is cleared in
            // OnTwsConnected, in OnTwsConnectionError and in the catch below.
            if (_isConnecting)
                return;

            try
            {
                _isConnecting = true;

                // An existing connection is dropped first, so each accepted click starts a fresh
                // connect.
                if (_twsService.IsConnected)
                {
                    _twsService.Disconnect();
                }

                TwsConnectionStatus = "Connecting to TWS";
                // The outcome arrives later through ServiceConnected or ServiceConnectionError,
                // whose handlers clear _isConnecting; only an exception thrown here synchronously
                // reaches the catch.
                _twsService.Connect();
            }
            catch (Exception ex)
            {
                _isConnecting = false;
                TwsConnectionStatus = $"Error while connecting: {ex.Message}";
            }
        }

        /// <summary>
        /// The OnTwsConnected.
        /// </summary>
        private void OnTwsConnected()
        {
            // The flag reset, the status change and the navigation all run on the UI thread
            // because they update bound properties and views.
            Application.Current.Dispatcher.Invoke(() =>
            {
                _isConnecting = false;
                TwsConnectionStatus = "Connected to TWS";
                // Open positions are requested before TwsSuccessfullyConnected triggers navigation
                // to the open positions view.
                _twsService.RequestOpenPositions();
                TwsSuccessfullyConnected?.Invoke();
            });
        }

        /// <summary>
        /// The OnTwsConnectionError.
        /// </summary>
        /// <param name="errorMsg">The errorMsg<see cref="string"/>.</param>
        private void OnTwsConnectionError(string errorMsg)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                _isConnecting = false;
                // This prefix is the text UpdateTwsStatusIndicator matches to show red.
                TwsConnectionStatus = $"Failed to connect to TWS: {errorMsg}";
            });
        }

        /// <summary>
        /// The DisconnectFromTws.
        /// </summary>
        private void DisconnectFromTws()
        {
            // This method does not set TwsConnectionStatus, so the status text and colour keep
            // their last value.
            _twsService.Disconnect();
        }

        /// <summary>
        /// The Dispose.
        /// </summary>
        public void Dispose()
        {
            // Removes the service event handlers so this instance no longer reacts to connection
            // results.
            _twsService.ServiceConnected -= OnTwsConnected;
            _twsService.ServiceConnectionError -= OnTwsConnectionError;
        }

        #endregion Methods
    }

    #endregion Class Definition
}
