/*
 * Builds the MAUI app. It sets App as the root, registers two Open Sans fonts under aliases, and
 * registers the services and pages in the dependency container before building.
 */
using DravoVo.Auth;
using DravoVo.Norvenor;

namespace DravoVo
{
    public static class MauiProgram
    {
        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();
            builder
                .UseMauiApp<App>()
                .ConfigureFonts(fonts =>
                {
                    // Styles refer to the font by the second argument, its alias, not by the file
                    // name.
                    fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
                    fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");
                });

            //services
            //auth
            builder.Services.AddSingleton<AuthenticationService>();
            // Each registration is a singleton, so every page and service is created once and
            // reused, and NorvenorService receives the same AuthenticationService whose token it
            // reads.
            builder.Services.AddSingleton<NorvenorService>();
            builder.Services.AddSingleton<WiFiNetwork>();
            builder.Services.AddSingleton<LoginPage>();
            builder.Services.AddSingleton<RegisterPage>();

            //about
            builder.Services.AddSingleton<About.AppLockedPage>();
            
            //payments
            builder.Services.AddSingleton<Payments.SellProducts.SellPage>();
            builder.Services.AddSingleton<Payments.ChargePage>();
            builder.Services.AddSingleton<Payments.PayPage>();
            builder.Services.AddSingleton<Payments.DepositFundsPage>();
            builder.Services.AddSingleton<Payments.LendPage>();
            
            return builder.Build();
        }
    }
}
