namespace DravoVo.Auth;

public partial class RegisterPage : ContentPage
{
	public RegisterPage()
	{
		InitializeComponent();
	}

	protected override void OnAppearing()
	{
        // Sign-up happens on the platform's own web page.
        RegisterWebView.Source = Contants.NorvenorUrl + "user/register";
	}
}
