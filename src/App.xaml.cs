/*
 * Starts the app by keeping the injected service provider, loading its XAML, then showing the
 * shell as the main page.
 */
using System.Net.Http.Json;
using DravoVo.Data.Models;

namespace DravoVo;

public partial class App : Application
{
    private readonly IServiceProvider _serviceProvider;
    
    public App(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
        InitializeComponent();
        MainPage = new AppShell();
    }
}
