using System.Windows;
using System.Windows.Controls;
using GalviRex.ViewModels;

namespace GalviRex
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        // A PasswordBox's password can't be bound, so it is copied into the view model.
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            var passwordBox = (PasswordBox)sender;
            ((LoginViewModel)passwordBox.DataContext).Password = passwordBox.Password;
        }
    }
}
