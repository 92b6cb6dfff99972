using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Platform = NorvenorServer.Platform;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DravoVo.Tests;

/// <summary>The platform stand-in on a free loopback port, and the phone started against it.</summary>
public sealed class Session : IDisposable
{
    private readonly WebApplication _server;
    public Platform Platform { get; }
    public Phone.Phone Phone { get; }

    public Session(Action<Platform> before = null)
    {
        _server = Platform.CreateServer(["--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning"]);
        Task.Run(() => _server.StartAsync()).GetAwaiter().GetResult();
        Platform = _server.Services.GetRequiredService<Platform>();
        before?.Invoke(Platform);
        Phone = global::Phone.Phone.Start(_server.Urls.First());
    }

    public string Screen => Phone.Screen();

    /// <summary>The page of the shell's current flyout item, under any page pushed on it.</summary>
    public Page RootPage => Phone.Looper.Run(() => ((IShellContentController)Phone.Shell.CurrentItem.CurrentItem.CurrentItem).Page);

    public void Do(params string[] commands)
    {
        foreach (var command in commands)
            Assert.Null(Phone.Do(command));
    }

    /// <summary>Waits until the phone shows a page of type T.</summary>
    public void Shows<T>() => Assert.True(Phone.WaitFor(() => Phone.Shell.CurrentPage is T), $"not {typeof(T).Name}:\n{Screen}");

    /// <summary>Waits until the screen shows the text.</summary>
    public void Sees(string text) => Assert.True(Phone.WaitFor(() => Screen.Contains(text)), $"no '{text}' on:\n{Screen}");

    public void LogIn(string user = "ada", string password = "lovelace")
    {
        Shows<Auth.LoginPage>();
        Do($"type UserNameEntry {user}", $"type PasswordEntry {password}", "tap LoginBtn");
        Shows<MainPage>();
    }

    public void Dispose() => Task.Run(() => _server.StopAsync()).GetAwaiter().GetResult();
}
