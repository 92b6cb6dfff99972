/*
 * Sets the embedded web view to a deposit page built from a stored base URL whenever this page
 * appears.
 */
namespace DravoVo.Payments;

public partial class DepositFundsPage : ContentPage
{
	public DepositFundsPage()
	{
		InitializeComponent();
	}

	protected override void OnAppearing()
	{
        Console.WriteLine("DepositFundsPage loaded!");

        DepositFundsWebView.Source = Contants.NorvenorUrl +  "user/desposit";
        
	}
}
