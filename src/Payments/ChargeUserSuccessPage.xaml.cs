/*
 * Binds the successful charge response to the page, and the OK button navigates straight to the
 * MainPage route.
 */
using DravoVo.Norvenor.Models;

namespace DravoVo.Payments;

public partial class ChargeUserSuccessPage : ContentPage
{
	public ChargeUserResponse cur;
	public ChargeUserSuccessPage(ChargeUserResponse response)
	{
        cur = response;
		InitializeComponent();
        BindingContext = cur;
    }

    private async void OkBtn_Clicked(object sender, EventArgs e)
    {
		await Shell.Current.GoToAsync("////MainPage");
    }
}
