/*
 * Builds the dependency-injection container at startup and shows the main window with the
 * MainViewModel singleton as its data context. NavigationService resolves view models by type
 * through the registered factory delegate. MainViewModel and PostLoginViewModel are shared for the
 * whole run, and each transient view model is a new instance every time it is resolved.
 */
using System;
using System.Windows;
using GalviRex.Core;
using GalviRex.Services;
using GalviRex.Services.Navigation;
using GalviRex.ViewModels;
using Microsoft.Extensions.DependencyInjection;

namespace GalviRex
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            var services = new ServiceCollection();
            services.AddSingleton<INavigationService, NavigationService>();
            // The factory casts whatever the provider returns to ViewModel; a type that was never
            // registered makes GetRequiredService throw.
            services.AddSingleton<Func<Type, ViewModel>>(provider => type => (ViewModel)provider.GetRequiredService(type));
            services.AddSingleton<MainViewModel>();
            services.AddSingleton<PostLoginViewModel>();
            // The views after PostLogin get the TwsService that PostLoginViewModel connects.
            services.AddSingleton(provider => provider.GetRequiredService<PostLoginViewModel>().TwsServiceInstance);
            services.AddTransient<LoginViewModel>();
            services.AddTransient<OpenPositionsViewModel>();
            services.AddTransient<TransactionViewModel>();
            services.AddTransient<ExitAlarmViewModel>();
            services.AddTransient<TwsViewModel>();
            var serviceProvider = services.BuildServiceProvider();

            new MainWindow { DataContext = serviceProvider.GetRequiredService<MainViewModel>() }.Show();
        }
    }
}
