/*
 * A lending page that loads the available currencies once, binds its XAML to itself, and checks
 * the login each time it appears. A switch chooses which of two frames is shown. The lend button
 * reads the amount, pay number and selected currency, sends a lend request, and shows the returned
 * message. On success it clears the form and pushes a success page with the response. An
 * unauthorized-login exception logs the user out instead.
 */
using System.Collections.ObjectModel;
using DravoVo.Norvenor;
using DravoVo.Norvenor.Exceptions;
using DravoVo.Norvenor.Models;


namespace DravoVo.Payments;

public partial class LendPage : ContentPage
{
    public ObservableCollection<Currency> Currencies { get; set; }
    public Currency SelectedCurrency { get; set; }
	private readonly NorvenorService _norvenorService;
    private readonly AuthenticationService _authenticationService;
	private readonly IServiceProvider _serviceProvider;
    public LendPage(IServiceProvider serviceProvider,
		AuthenticationService authenticationService, NorvenorService norvenorService)
    {
        InitializeComponent();
        _norvenorService = norvenorService;
        _authenticationService = authenticationService;
        // Currencies are fetched here only, not on each appearance.
        Currencies = new ObservableCollection<Currency>(_norvenorService.GetCurrencies());
        _serviceProvider = serviceProvider;
        
        // Binding to the page itself is what exposes Currencies and SelectedCurrency to the XAML.
        BindingContext = this;
    }
    protected override async void OnAppearing()
    {

        base.OnAppearing();

        await _authenticationService.EnsureLoggedInAsync();
    }

    private void lendSwitch_Toggled(object sender, ToggledEventArgs e)
    {
        // Exactly one of the two frames is visible after each toggle.
        if (e.Value == true)
        {
            lendFrame.IsVisible = false;
            sellFrame.IsVisible = true;
            return;
        }
        lendFrame.IsVisible = true;
        sellFrame.IsVisible = false;
    }

    public bool Lending { get; set; }
    public bool Paid { get; set; }

    private async void LendMoney_Clicked(object sender, EventArgs e)
    {
        LendFeedback.Text = "";
        Lending = true;
        string payNumber = PayNumberEntry.Text;
        // If the amount does not parse, for example "abc" or empty text, no request is sent and no
        // message is set.
        if (decimal.TryParse(AmountEntry.Text, out decimal amount))
        {
            // The currency is checked only after the amount parses.
            if (SelectedCurrency == null)
            {
                LendFeedback.Text = "Please select a currency";
                Lending = false;
                return;
            }
            var currency = SelectedCurrency.CurrencyName;
            LendMoneyRequest request = new LendMoneyRequest
            {
                Currency = currency,
                PayNumber = payNumber,
                Amount = amount
            };
            try{

            var response =  await _norvenorService.LendMoneyAsync(request);

            if (response.Success == true)
            {
                this.Paid = true;
                // The message is shown before the form is cleared and the response is handed to
                // the success page.
                LendFeedback.Text = response.Message;
                ResetForm();
                LendSuccessPage successPage = new LendSuccessPage(response);
                await Navigation.PushAsync(successPage);
            }else{
            LendFeedback.Text = response.Message;
            }
        }catch(NorvenorUnauthorizedLoginException)
        {
            _authenticationService.Logout();
        }
        
        }
        

        // Every path except the missing-currency return reaches this line, and that return resets
        // the flag itself.
        Lending = false;

    }

    /// <summary>
    /// SelectedCurrency is left unchanged, so the next lend reuses it.
    /// </summary>
    void ResetForm()
    {
        AmountEntry.Text = "";
        PayNumberEntry.Text = "";
        this.Paid = false;
    }
}
