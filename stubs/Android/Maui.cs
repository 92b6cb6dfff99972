// Stand-in for MAUI's Android layer: what MauiApplication and MauiAppCompatActivity do on a phone,
// without native views. The window gets a handler that only carries the MauiContext, and the shell's
// current page is created as the shell navigates, as the shell renderer does.
using System.Reflection;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.Storage;

namespace Microsoft.Maui
{
    public abstract class MauiApplication : Android.App.Application
    {
        protected MauiApplication(IntPtr handle, Android.Runtime.JniHandleOwnership ownership)
            : base(handle, ownership)
        {
        }

        public static MauiApplication Current { get; private set; }

        public IServiceProvider Services { get; private set; }

        public IApplication Application { get; private set; }

        protected abstract MauiApp CreateMauiApp();

        public override void OnCreate()
        {
            typeof(FileSystem).GetMethod("SetCurrent", BindingFlags.Static | BindingFlags.NonPublic)!
                .Invoke(null, [new PackageFileSystem()]);
            var mauiApp = CreateMauiApp();
            Current = this;
            Services = mauiApp.Services;
            Application = Services.GetRequiredService<IApplication>();
            base.OnCreate();
        }

        /// <summary>The app's package files are the files of Resources/Raw, copied to the output folder.</summary>
        private class PackageFileSystem : IFileSystem
        {
            public string CacheDirectory => Path.GetTempPath();
            public string AppDataDirectory => AppContext.BaseDirectory;
            public Task<Stream> OpenAppPackageFileAsync(string filename) =>
                Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));
            public Task<bool> AppPackageFileExistsAsync(string filename) =>
                Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
        }
    }

    public class MauiAppCompatActivity : Android.App.Activity
    {
        public IWindow Window { get; private set; }

        protected internal override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var mauiContext = new MauiContext(MauiApplication.Current.Services);
            Window = MauiApplication.Current.Application.CreateWindow(new ActivationState(mauiContext));
            ((Element)Window).Handler = new WindowHandler(mauiContext);
            if (Window.Content is Shell shell)
            {
                shell.PropertyChanged += (_, e) =>
                {
                    if (e.PropertyName == nameof(Shell.CurrentItem))
                        CreateCurrentPage(shell);
                };
                CreateCurrentPage(shell);
            }
            Window.Created();
            Window.Activated();
        }

        private static void CreateCurrentPage(Shell shell) =>
            ((IShellContentController)shell.CurrentItem?.CurrentItem?.CurrentItem)?.GetOrCreateContent();

        /// <summary>A window handler with no native view: it carries the MauiContext that pages are built from.</summary>
        private class WindowHandler(IMauiContext mauiContext) : IElementHandler
        {
            public object PlatformView => null;
            public IElement VirtualView { get; private set; }
            public IMauiContext MauiContext { get; private set; } = mauiContext;
            public void SetMauiContext(IMauiContext context) => MauiContext = context;
            public void SetVirtualView(IElement view) => VirtualView = view;
            public void UpdateValue(string property) { }
            public void Invoke(string command, object args = null) { }
            public void DisconnectHandler() => VirtualView = null;
        }
    }
}
