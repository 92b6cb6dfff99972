using DravoVo.Auth;
using DravoVo.Payments;
using DravoVo.Payments.SellProducts;
using DravoVo.Norvenor.Models;
#if ANDROID
using DravoVo.Platforms.Android.Receivers;
#endif
using DravoVo.Norvenor;

namespace DravoVo;

public partial class MainPage : ContentPage
{
	// Declare the _serviceProvider variable
	private readonly IServiceProvider _serviceProvider;
	private readonly AuthenticationService _authenticationService;
	private readonly NorvenorService _norvenorService;

	public List<UserAccountResponse> Accounts { get; set; }

	public MainPage(IServiceProvider serviceProvider)
	{
		_serviceProvider = serviceProvider;
		_authenticationService = _serviceProvider.GetRequiredService<AuthenticationService>();
		_norvenorService = _serviceProvider.GetRequiredService<NorvenorService>();
		InitializeComponent(); // Then initialize the component
		new MauiIcons.Core.MauiIcon();
	}

	private async void ChargeStackLayout_Tapped(object sender, TappedEventArgs e)
	{
		if(await EnsureLoggedInAsync())
		{
			var chargePage = _serviceProvider.GetRequiredService<ChargePage>();
			await Navigation.PushAsync(chargePage);
		}
	}

	private async Task<bool> EnsureLoggedInAsync()
	{
		if (!_authenticationService.LoggedIn)
		{
			await Task.Delay(100);
			var loginPage = _serviceProvider.GetRequiredService<LoginPage>();
			var _ = Navigation.PushAsync(loginPage);
			return false;
		}
		return true;
	}

	protected async override void OnAppearing()
	{
		base.OnAppearing();
		if(!_authenticationService.LoggedIn)
		{
			MainThread.BeginInvokeOnMainThread(async () =>
			{
				await Shell.Current.GoToAsync("LoginPage");
			});
			return;
		}
		Accounts = await _norvenorService.GetAccountsAsync(3);
		var userBalance = Accounts.FirstOrDefault();
		if (userBalance != null)
		{
			AccountBalanceLabel1.Text = $"{userBalance.Currency.CurrencySymbol}{userBalance.INVTKNBalance}{userBalance.Currency.CurrencyName}";
			AccountBalanceLabel2.Text = $"{userBalance.DBTKNBalance}";
		}
		HiLabel.Text = $"Hi, {_authenticationService.AuthResponse.FirstName}";
		BalancesListView.ItemsSource = new System.Collections.ObjectModel.ObservableCollection<UserAccountResponse>(Accounts.Take(3));
	}

	private async void PayStackLayout_Tapped(object sender, TappedEventArgs e)
	{
		var payPage = _serviceProvider.GetRequiredService<PayPage>();
		await Navigation.PushAsync(payPage);
	}

    private async void SellStackLayout_Tapped(object sender, TappedEventArgs e)
    {
        var sellPage = _serviceProvider.GetRequiredService<SellPage>();
        await Navigation.PushAsync(sellPage);
    }

    private async void DespositBtn_Clicked(object sender, EventArgs e)
    {
        var depositFundsPage = _serviceProvider.GetRequiredService<DepositFundsPage>();
        await Navigation.PushAsync(depositFundsPage);
    }

    private void LendBtn_Clicked(object sender, EventArgs e)
    {
        
    }

    private async void LendStackLayout_Tapped(object sender, TappedEventArgs e)
    {
        var lendPage = _serviceProvider.GetRequiredService<LendPage>();
        await Navigation.PushAsync(lendPage);
    }
}
