namespace DravoVo.About;

public partial class AppLockedPage : ContentPage
{
	public AppLockedPage()
	{
		InitializeComponent();
	}

	// A locked version cannot be left: the back button is refused.
	protected override bool OnBackButtonPressed() => true;
}
