/*
 * Logs the user in with the credentials held on the authentication service, shows the service's
 * message on failure, returns to the asking page on success, and opens the sign-up page on
 * request.
 */
using DravoVo.Norvenor;

namespace DravoVo.Auth;

public partial class LoginPage : ContentPage
{
    private readonly AuthenticationService _authenticationService;
    private readonly IServiceProvider _serviceProvider;

    public LoginPage(IServiceProvider serviceProvider, AuthenticationService authenticationService)
    {
        InitializeComponent();
        _authenticationService = authenticationService;
        _serviceProvider = serviceProvider;
        // The entries bind to UserName and Password on the shared authentication service.
        BindingContext = _authenticationService;
    }

    private async void LoginBtn_Clicked(object sender, EventArgs e)
    {
        // Clears any earlier message so a retry starts with an empty feedback line.
        LoginFeedback.Text = "";
        if (string.IsNullOrEmpty(_authenticationService.UserName) || string.IsNullOrEmpty(_authenticationService.Password))
        {
            LoginFeedback.Text = "Please enter your username and password";
            return;
        }
        // On failure, the service's own Message is shown exactly as returned.
        var response = await _authenticationService.LoginAsync(_authenticationService.UserName, _authenticationService.Password);
        if (response.Success)
        {
            // Back to the page that asked for the login, which then loads as a logged-in user.
            await Navigation.PopAsync();
        }
        else
        {
            LoginFeedback.Text = response.Message;
        }
    }

    private async void RegisterBtn_Clicked(object sender, EventArgs e)
    {
        // GetRequiredService throws if RegisterPage is not registered in the container.
        var registerPage = _serviceProvider.GetRequiredService<RegisterPage>();
        await Navigation.PushAsync(registerPage);
    }
}
