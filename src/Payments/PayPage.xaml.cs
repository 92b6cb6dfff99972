using DravoVo.Auth;
using DravoVo.Norvenor;
using DravoVo.Norvenor.Exceptions;
using DravoVo.Norvenor.Models;
using System.Collections.ObjectModel;
using Microsoft.Extensions.DependencyInjection;//for services

namespace DravoVo.Payments;

public partial class PayPage : ContentPage
{
    private readonly NorvenorService _norvenorService;
    private readonly AuthenticationService _authenticationService;

    private readonly IServiceProvider _serviceProvider;
    public ObservableCollection<Currency> Currencies { get; set; }
    public ObservableCollection<Language> Languages { get; set; }
    public Currency SelectedCurrency { get; set; }

    public PayPage(IServiceProvider serviceProvider, NorvenorService norvenorService, AuthenticationService authenticationService)
    {
        InitializeComponent();
        _norvenorService = norvenorService;
        _authenticationService = authenticationService;
        Currencies = new ObservableCollection<Currency>(_norvenorService.GetCurrencies());
        _serviceProvider = serviceProvider;
        // Picker binds Currencies and SelectedCurrency to this page, so the list is filled before
        // this line.
        BindingContext = this;
    }

    protected async override void OnAppearing()
    {
        base.OnAppearing();
        if (!_authenticationService.LoggedIn)//authentication service is to store im memory information about logged in user
        {
            try //lets first kind of wait for 0.1 seconds, to show the pay page, since we don't want an abrupt login page to appear crazily on top of payment page
            {
                // Short delay lets the pay page render before login is pushed on top; runs on
                // every appearance while logged out.
                await Task.Delay(100);
                var lpPage = _serviceProvider.GetRequiredService<LoginPage>();
                // Not awaited, so a failed push is not caught below.
                Navigation.PushAsync(lpPage);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
    }
    public bool Paying { get; set; }
    public bool Paid { get; set; }
    async void SendPayment_Clicked(System.Object sender, System.EventArgs e)
    {
        PayFeedback.Text = "";
        Paying = true;
        //you got these from the respective textbox input, using their names as per xaml file named x:Name='thename'
        string payNumber =  PayNumberEntry.Text;
        // Without a chosen currency or a parsable amount nothing is sent and no message is shown;
        // "12.50" parses, "abc" does not.
        if (SelectedCurrency != null && Decimal.TryParse(AmountEntry.Text, out decimal amount))
        {
            var currency = SelectedCurrency.CurrencyName;
            SendPaymentRequest spr = new() { Currency = currency, PayNumber = payNumber, Amount = amount };
            try
            {
                var response = await _norvenorService.PayUserAsync(spr);//response is of type SendPaymentResponse (with properties like ['Success','Message'...] but refer to the API endpoint docs for more properties)
                if (response.Success)
                {
                    Paid = true;

                    PayFeedback.Text = response.Message;//Message is one of the properties in SendPayment Response object
                    // Clears the form before navigating, so returning shows an empty form.
                    ResetForm();
                    PaymentSuccess psPage = new PaymentSuccess(response);//pass the response object to payment success page, to be displayed
                    await Navigation.PushAsync(psPage);//then go to successful payment page
                }
                else
                {
                    PayFeedback.Text = response.Message;
                }
            }
            catch (NorvenorUnauthorizedLoginException)
            {
                // Rejected login clears the stored session; the next appearance of this page then
                // pushes the login page again.
                _authenticationService.Logout();
            }
        }
        // Reached after success, failure or unauthorized; other exceptions escape before this
        // line.
        Paying = false;
    }
    void ResetForm()
    {
        PayFeedback.Text = "";
        PayNumberEntry.Text = "";
        Paid = false;
        AmountEntry.Text = "";
    }
}
