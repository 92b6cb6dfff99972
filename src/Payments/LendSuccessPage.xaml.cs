/*
 * Displays a lend-money response by making it the page's binding context; the OK button returns to
 * the main page through Shell navigation.
 */
using DravoVo.Norvenor.Models;

namespace DravoVo.Payments;

public partial class LendSuccessPage : ContentPage
{
    public LendMoneyResponse lms;
	public LendSuccessPage(LendMoneyResponse response)
    {
        lms = response;
        InitializeComponent();
        BindingContext = lms;

    }

    private async void OkBtn_Clicked(object sender, EventArgs e)
    {
        await Shell.Current.GoToAsync($"////MainPage");
    }
}
