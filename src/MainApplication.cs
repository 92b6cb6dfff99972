/*
 * Android application entry point that hands MAUI startup to MauiProgram.CreateMauiApp; the
 * Android runtime calls the handle constructor.
 */
using Android.App;
using Android.Runtime;

namespace DravoVo
{
    [Application]
    public class MainApplication : Microsoft.Maui.MauiApplication
    {
        public MainApplication(IntPtr handle, JniHandleOwnership ownership)
            : base(handle, ownership)
        {
        }

        protected override Microsoft.Maui.Hosting.MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
    }
}
