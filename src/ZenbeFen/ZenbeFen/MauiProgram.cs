/*
 * Builds the MAUI app. It registers App, two OpenSans fonts under aliases, the Community Toolkit,
 * a handler for CustomDatePicker, and CenovkaServiceProviderFactory as the container factory.
 */
using ZenbeFen.Handlers;
using Cenovka.Controls;
using ZenbeFen.Resources.Strings;
using ZenbeFen.Services;
using ZenbeFen.Views;
using Microsoft.AppCenter.Crashes;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Cenovka.ViewModels;
using mikonboard.shared.xapps;
using CommunityToolkit.Maui;

namespace ZenbeFen
{
    public static class MauiProgram
    {
        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder(true);
            builder
                .UseMauiApp<App>()

                .ConfigureFonts(fonts =>
                {
                    // The second argument is the alias that XAML uses as FontFamily.
                    fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
                    fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");
                })
                .UseMauiCommunityToolkit()
                .ConfigureMauiHandlers(handlers =>
                {
                    handlers.AddHandler<CustomDatePicker, CustomDatePickerHandler>();
                })
                .ConfigureContainer(new CenovkaServiceProviderFactory());
            return builder.Build();
        }
    }
}
