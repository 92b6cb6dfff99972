/*
 * Launcher activity that hosts the MAUI app with the splash theme; it handles the listed
 * configuration changes itself instead of being recreated.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace DravoVo
{
    [Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, LaunchMode = LaunchMode.SingleTop,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density )]
    public class MainActivity : Microsoft.Maui.MauiAppCompatActivity
    {
    }
}
