/*
 * Lets the user charge a buyer for an item through the Norvenor platform. The constructor loads
 * the platform's currencies once and makes the page its own binding context, so its XAML binds to
 * Currencies and SelectedCurrency. Each time the page appears, it awaits the authentication
 * service's login check. A sell click parses the amount, requires a currency, and posts a
 * ChargeUserRequest to "charges". A successful reply clears the form and opens a success page; a
 * refusal shows the platform's message; an unauthorized-login exception logs the user out.
 */
using DravoVo.Norvenor;
using DravoVo.Norvenor.Exceptions;
using DravoVo.Norvenor.Models;
using System.Collections.ObjectModel;

namespace DravoVo.Payments.SellProducts;

public partial class SellPage : ContentPage
{
    private readonly NorvenorService _norvenorService;
    private readonly AuthenticationService _authenticationService;
    private readonly IServiceProvider _serviceProvider;

    public ObservableCollection<Currency> Currencies { get; set; }
    public Currency SelectedCurrency { get; set; }

    public SellPage(IServiceProvider serviceProvider, NorvenorService norvenorService, AuthenticationService authenticationService)
    {
        InitializeComponent();
        _norvenorService = norvenorService;
        _authenticationService = authenticationService;
        // GetCurrencies is called only here, so the list stays as loaded for the life of the page.
        Currencies = new ObservableCollection<Currency>(_norvenorService.GetCurrencies());
        _serviceProvider = serviceProvider;
        BindingContext = this;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        await _authenticationService.EnsureLoggedInAsync();
    }

    private async void SellItem_Clicked(object sender, EventArgs e)
    {
        // Feedback is cleared first, so an amount that does not parse leaves it empty rather than
        // showing the last result.
        SellFeedback.Text = "";
        // A price that does not parse sends nothing.
        if (decimal.TryParse(AmountEntry.Text, out decimal amount))
        {
            if (SelectedCurrency == null)
            {
                SellFeedback.Text = "Please select a currency";
                return;
            }
            // The sale is a charge to the buyer, with the item as its reason.
            var request = new ChargeUserRequest
            {
                ChargeNumber = ChargeNumberEntry.Text,
                Currency = SelectedCurrency.CurrencyName,
                Amount = amount,
                Reason = ItemEntry.Text
            };
            try
            {
                var response = await _norvenorService.PostRequestAsync<ChargeUserResponse, ChargeUserRequest>("charges", request);
                if (response.Success)
                {
                    // The form is cleared before the success page is pushed, so going back shows
                    // an empty form.
                    ResetForm();
                    await Navigation.PushAsync(new ChargeUserSuccessPage(response));
                }
                else
                {
                    SellFeedback.Text = response.Message;
                }
            }
            catch (NorvenorUnauthorizedLoginException)
            {
                _authenticationService.Logout();
            }
        }
    }

    private void ResetForm()
    {
        ItemEntry.Text = "";
        ChargeNumberEntry.Text = "";
        AmountEntry.Text = "";
        SellFeedback.Text = "";
    }
}
