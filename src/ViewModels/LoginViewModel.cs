using GalaSoft.MvvmLight.Command;
using GalviRex.Core;
using GalviRex.Services;
using GalviRex.Services.Navigation;
using System;
using System.Text;
using System.Net.Http;
using System.Net.Http.Json;
using System.Windows;
using Newtonsoft.Json;
using Microsoft.CSharp.RuntimeBinder;

namespace GalviRex.ViewModels
{
    #region Class Definition

    /// <summary>
    /// Defines the <see cref="LoginViewModel" />.
    /// </summary>
    public class LoginViewModel : ViewModel
    {
        #region Fields

        /// <summary>
        /// Defines the _navigation.
        /// </summary>
        private INavigationService _navigation;

        /// <summary>
        /// Defines the _username.
        /// </summary>
        private string _username;

        /// <summary>
        /// Defines the _password.
        /// </summary>
        private string _password;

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
        /// Gets or sets the Username.
        /// </summary>
        public string Username
        {
            get => _username;
            set
            {
                _username = value;
                OnPropertyChanged(nameof(Username));
            }
        }

        /// <summary>
        /// Gets or sets the Password.
        /// </summary>
        public string Password
        {
            get => _password;
            set
            {
                _password = value;
                OnPropertyChanged(nameof(Password));
            }
        }

        /// <summary>
        /// Gets or sets the NavigateToPostLoginCommand.
        /// </summary>
        public RelayCommand NavigateToPostLoginCommand { get; set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LoginViewModel"/> class.
        /// </summary>
        /// <param name="navigation">The navigation<see cref="INavigationService"/>.</param>
        public LoginViewModel(INavigationService navigation)
        {
            _navigation = navigation;

            NavigateToPostLoginCommand = new RelayCommand(NavigateToPostLogin);
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// The NavigateToPostLogin.
        /// </summary>
        private async void NavigateToPostLogin()
        {
            var loginUrl = "http://127.0.0.1:8000/api/login";

            // Newtonsoft serializes these member names as the JSON keys, so renaming them changes
            // the request body the backend receives.
            var loginData = new
            {
                username = Username,
                password = Password
            };

            using (HttpClient client = new HttpClient())
            {
                var content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(loginData), Encoding.UTF8, "application/json");

                try
                {
                    var response = await client.PostAsync(loginUrl, content);
                    // A non-success status code and a status other than "success" both show the
                    // failure box.
                    if (response.IsSuccessStatusCode)
                    {
                        // A body that is not valid JSON throws here and ends in the catch below.
                        dynamic jsonObj = Newtonsoft.Json.JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync());
                        if (jsonObj.status == "success")
                        {
                            // Convert.ToInt32 accepts tenantId whether it arrives as a JSON number
                            // or as a numeric string.
                            var tenantId = Convert.ToInt32(jsonObj.tenantId);
                            var token = jsonObj.token.ToString();

                            // Store these before navigating. ApiService reads the token from
                            // UserService when it is constructed.
                            UserService.SetCurrentTenantId(tenantId);
                            UserService.SetCurrentToken(token);

                            // MessageBox.Show blocks until it is dismissed, so navigation happens
                            // only after the user closes the dialog.
                            MessageBox.Show("Login successful!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);

                            Navigation.NavigateTo<PostLoginViewModel>();

                        }
                        else
                        {
                            // Show error message to user
                            MessageBox.Show("Login failed. Please check your username and password.");
                        }
                    }
                    else
                    {
                        MessageBox.Show("Login failed. Please check your username and password.");
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Login failed: {ex.Message}");
                }
            }
        }

        #endregion Methods
    }

    #endregion Class Definition
}
