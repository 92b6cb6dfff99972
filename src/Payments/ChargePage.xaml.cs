/*
 * Collects a charge from form fields, checks the amount and currency, and posts the charge to the
 * "charges" endpoint through the Norvenor service. On success it clears the form and pushes a page
 * that shows the response. The page is its own binding context, so the currency list and the
 * selected currency come from its own properties. The click handler sets Charging for the length
 * of an attempt. An unauthorized login exception logs the user out, and a failed response shows
 * its message in the feedback label.
 */
using DravoVo.Norvenor;
using DravoVo.Norvenor.Exceptions;
using DravoVo.Norvenor.Models;
using System.Collections.ObjectModel;

namespace DravoVo.Payments;

public partial class ChargePage : ContentPage
{
    private readonly NorvenorService _norvenorService;
    private readonly AuthenticationService _authenticationService;
    private readonly IServiceProvider _serviceProvider;

    public ObservableCollection<Currency> Currencies { get; set; }
    public Currency SelectedCurrency { get; set; }

    /// <summary>
    /// Dependencies arrive through the constructor; the service provider is stored but not used.
    /// </summary>
    public ChargePage(IServiceProvider serviceProvider, NorvenorService norvenorService, AuthenticationService authenticationService)
    {
        InitializeComponent();

        _norvenorService = norvenorService;
        _authenticationService = authenticationService;
        // Currencies are read once, when the page is built, and copied into a collection the
        // picker can bind to.
        Currencies = new ObservableCollection<Currency>(_norvenorService.GetCurrencies());
        _serviceProvider = serviceProvider;

        BindingContext = this;
    }

    public bool Charging { get; set; }
    public bool Charged { get; set; }

    private async void ChargePayment_Clicked(object sender, EventArgs e)
    {
        ChargeUserFeedback.Text = "";
        Charging = true;

        // If the amount does not parse, no request is sent, the feedback stays empty, and only
        // Charging is reset.
        if (decimal.TryParse(AmountEntry.Text, out decimal amount))
        {
            if (SelectedCurrency == null)
            {
                ChargeUserFeedback.Text = "Please select a currency";
                Charging = false;
                return;
            }
            var request = new ChargeUserRequest
            {
                Currency = SelectedCurrency.CurrencyName,
                FirstName = FirstNameEntry.Text!,
                LastName = LastNameEntry.Text!,
                Reason = ReasonEntry.Text!,

                Email = EmailAddressEntry.Text!,
                Amount = amount,
                ChargeNumber = ChargeNumberEntry.Text
            };

            try
            {
                // Only NorvenorUnauthorizedLoginException reaches here; other failures come back as
                // the response's message.
                var response = await _norvenorService.PostRequestAsync<ChargeUserResponse, ChargeUserRequest>("charges", request);
                if (response.Success)
                {
                    Charged = true;
                    ChargeUserFeedback.Text = response.Message;
                    ChargeUserSuccessPage chargeUserSuccessPage = new ChargeUserSuccessPage(response);
                    // The form is reset before navigating, which clears the feedback just set and
                    // sets Charged back to false.
                    ResetForm();
                    await Navigation.PushAsync(chargeUserSuccessPage);
                }
                else
                {
                    ChargeUserFeedback.Text = response.Message;
                }
            }
            catch (NorvenorUnauthorizedLoginException)
            {
                _authenticationService.Logout();
            }
        }

        // Reached after validation failures of the amount, failed responses and logout alike.
        Charging = false;
    }

    private void ResetForm()
    {
        FirstNameEntry.Text = "";
        LastNameEntry.Text = "";
        ReasonEntry.Text = "";
        EmailAddressEntry.Text = "";
        ChargeNumberEntry.Text = "";
        AmountEntry.Text = "";
        ChargeUserFeedback.Text = "";
        Charged = false;
    }
}
