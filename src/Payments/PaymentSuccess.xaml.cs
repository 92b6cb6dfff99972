/*
 * Displays the payment response that PayPage passes after a successful send by binding the page to
 * it; the OK button returns to the main page.
 */
using DravoVo.Norvenor.Models;

namespace DravoVo.Payments;

public partial class PaymentSuccess : ContentPage
{
    public SendPaymentResponse spr;
	public PaymentSuccess(SendPaymentResponse response)
    {
        spr = response;
        InitializeComponent();
        BindingContext = spr;
    }

    private async void OkBtn_Clicked(object sender, EventArgs e)
    {
        await Shell.Current.GoToAsync($"////MainPage");
    }
}
