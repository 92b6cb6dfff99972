// Stand-in for the phone: starts the app as Android does (MainApplication, then the launcher
// activity, on one UI thread), prints the current screen as text, and takes taps and typing as
// commands. The tests drive the app through the same operations.
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Net;
using Android.OS;
using DravoVo;

namespace Phone;

public class Phone
{
    public Looper Looper { get; }
    public MainActivity Activity { get; }
    public IServiceProvider Services => Microsoft.Maui.MauiApplication.Current.Services;
    public Shell Shell => (Shell)Activity.Window.Content;
    public Page CurrentPage => Looper.Run(() => Shell.CurrentPage);

    private Phone(Looper looper, MainActivity activity)
    {
        Looper = looper;
        Activity = activity;
    }

    /// <summary>Starts the app against the platform at the server root URL, and waits until its UI thread is idle.</summary>
    public static Phone Start(string serverRoot)
    {
        serverRoot = serverRoot.TrimEnd('/') + "/";
        Contants.NorvenorUrl = serverRoot;
        Contants.NorvenorAPI = serverRoot + "user/";
        // The device is always reported as on Wi-Fi, whatever link this machine uses, with this
        // machine's IPv4 address; with no such interface up, it has no active network.
        Network.Active = MachineWifi();
        var looper = Looper.PrepareMainLooper();
        var activity = looper.Run(() =>
        {
            var application = new MainApplication(IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer);
            application.OnCreate();
            var mainActivity = new MainActivity();
            new Instrumentation().CallActivityOnCreate(mainActivity, null);
            return mainActivity;
        });
        var phone = new Phone(looper, activity);
        phone.WaitIdle();
        return phone;
    }

    /// <summary>This machine's first up, non-loopback IPv4 interface, reported as the device's Wi-Fi.</summary>
    private static Network MachineWifi()
    {
        var address = NetworkInterface.GetAllNetworkInterfaces()
            .Where(i => i.OperationalStatus == OperationalStatus.Up && i.NetworkInterfaceType != NetworkInterfaceType.Loopback)
            .SelectMany(i => i.GetIPProperties().UnicastAddresses)
            .Select(a => a.Address)
            .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
        return address == null ? null : new Network(TransportType.Wifi, BitConverter.ToInt32(address.GetAddressBytes()));
    }

    public void WaitIdle() => Looper.WaitIdle(TimeSpan.FromMilliseconds(300));

    /// <summary>Waits until the condition, checked on the UI thread, holds; false when the time-out passes first.</summary>
    public bool WaitFor(Func<bool> condition, int timeoutMs = 10000)
    {
        var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
        while (!Looper.Run(condition))
        {
            if (DateTime.UtcNow > end)
                return false;
            Thread.Sleep(50);
        }
        return true;
    }

    /// <summary>Carries out one command line, waits until the UI thread is idle, and returns what the phone says of it, if anything.</summary>
    public string Do(string line)
    {
        var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return null;
        var name = words.Length > 1 ? words[1] : null;
        var rest = words.Length > 1 ? line.Trim().Split(' ', 2)[1] : null;
        var text = words.Length > 2 ? words[2] : "";
        var answer = Looper.Run(() => words[0] switch
        {
            "look" => null,
            "menu" when name == null => string.Join("\n", Shell.Items.Select(i => i.Title)),
            "menu" => OpenMenu(rest),
            "tap" => Tap(name),
            "type" => Find<Entry>(name, e => e.Text = text),
            "pick" => Find<Picker>(name, p => p.SelectedIndex = p.Items.IndexOf(text)),
            "toggle" => Find<Switch>(name, s => s.IsToggled = !s.IsToggled),
            "back" => Shell.SendBackButtonPressed() ? null : "nothing to go back to",
            _ => $"unknown command: {words[0]}",
        });
        WaitIdle();
        return answer;
    }

    private string OpenMenu(string title)
    {
        if (Shell.FlyoutBehavior == FlyoutBehavior.Disabled || Shell.GetFlyoutBehavior(Shell.CurrentPage) == FlyoutBehavior.Disabled)
            return "the menu is disabled";
        var item = Shell.Items.FirstOrDefault(i => i.Title == title);
        if (item == null)
            return $"no menu item {title}";
        ((IShellController)Shell).OnFlyoutItemSelected(item);
        return null;
    }

    private string Tap(string name)
    {
        // FindByName also finds views that are not visible, so a view that Screen leaves out can
        // still be tapped or typed into, which a finger on a phone could not do.
        switch (Shell.CurrentPage.FindByName(name))
        {
            case Button button:
                ((IButtonController)button).SendClicked();
                return null;
            case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is { } tap:
                var sendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic)!;
                sendTapped.Invoke(tap, [view, .. sendTapped.GetParameters().Skip(1).Select(p => p.DefaultValue)]);
                return null;
            default:
                return $"nothing to tap named {name}";
        }
    }

    private string Find<T>(string name, Action<T> act) where T : View
    {
        if (Shell.CurrentPage.FindByName(name) is not T view)
            return $"no {typeof(T).Name} named {name}";
        act(view);
        return null;
    }

    /// <summary>The current page's title, then each visible view in tree order, one a line.</summary>
    public string Screen() => Looper.Run(() =>
    {
        var page = Shell.CurrentPage;
        var screen = new StringBuilder($"== {page?.Title} ==\n");
        if (page != null)
            Describe(page, screen);
        return screen.ToString();
    });

    private static void Describe(Element element, StringBuilder screen)
    {
        if (element is VisualElement { IsVisible: false })
            return;
        var name = (element as VisualElement)?.StyleId;
        switch (element)
        {
            case Label label when !string.IsNullOrEmpty(label.Text):
                screen.AppendLine(label.Text);
                break;
            case Entry entry:
                screen.AppendLine($"[{name}: {(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)}]");
                break;
            case Picker picker:
                screen.AppendLine($"[{name}: {(picker.SelectedIndex < 0 ? "" : picker.Items[picker.SelectedIndex])}] of {string.Join(" | ", picker.Items)}");
                break;
            case Switch toggle:
                screen.AppendLine($"[{name}: {(toggle.IsToggled ? "on" : "off")}]");
                break;
            case Button button:
                screen.AppendLine($"<{name}: {button.Text}>");
                break;
            case WebView webView:
                screen.AppendLine($"(web {(webView.Source as UrlWebViewSource)?.Url})");
                break;
            case ListView list:
                foreach (var item in list.ItemsSource ?? Array.Empty<object>())
                {
                    var cell = (ViewCell)list.ItemTemplate.CreateContent();
                    cell.BindingContext = item;
                    var texts = cell.View.GetVisualTreeDescendants().OfType<Label>().Select(l => l.Text);
                    screen.AppendLine("  | " + string.Join(" ", texts));
                }
                return;
            case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                screen.AppendLine($"<{name}>");
                break;
        }
        foreach (var child in ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>())
            Describe(child, screen);
    }
}
