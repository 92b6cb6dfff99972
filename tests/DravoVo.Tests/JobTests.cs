/*
 * These tests run the app end to end. Each one starts a fresh Session, which runs the platform
 * server on a free loopback port and a phone pointed at it. The phone is driven with text commands
 * such as type, tap, pick, toggle, menu and back. Shows and Sees then poll until the expected page
 * or screen text appears. Some tests also read or change the server's Platform state or the
 * phone's services directly. Static state such as Network.Active is shared, so the assembly-wide
 * collection setting in Session.cs runs the tests one at a time.
 */
using Android.Net;
using DravoVo.About;
using DravoVo.Auth;
using DravoVo.Payments;
using Microsoft.Extensions.DependencyInjection;

namespace DravoVo.Tests;

public class JobTests
{
    [Fact]
    public void Start_ShowsHomeThenLogin_AndTheFlyoutOpensItsPages()
    {
        using var session = new Session();
        session.Shows<LoginPage>();
        Assert.IsType<MainPage>(session.RootPage);
        // A bare "menu" returns the flyout titles joined by newlines instead of null, so Phone.Do
        // is called directly rather than session.Do, which asserts a null answer.
        Assert.Equal("Dashboard\nCreate Charge\nPay\nSettings", session.Phone.Do("menu"));
        session.Do("menu Create Charge");
        session.Shows<ChargePage>();
        session.Do("menu Settings");
        // With no one logged in, the login page is pushed on top of the Settings item, while the
        // item's own root page is SellPage.
        session.Shows<LoginPage>();
        Assert.IsType<Payments.SellProducts.SellPage>(session.RootPage);
    }

    [Fact]
    public async Task WiFiNetwork_GivesTheWifiAddress_OrNull()
    {
        using var session = new Session();
        var wifi = session.Phone.Services.GetRequiredService<WiFiNetwork>();
        // The int is built from the bytes 10,1,2,3 in memory order, and the expected address reads
        // them in that same order.
        Network.Active = new Network(TransportType.Wifi, BitConverter.ToInt32([10, 1, 2, 3]));
        Assert.Equal("http://10.1.2.3", await wifi.GetHotspotAddress());
        Network.Active = new Network(TransportType.Wifi, BitConverter.ToInt32([192, 168, 1, 200]));
        Assert.Equal("http://192.168.1.200", await wifi.GetHotspotAddress());
        // A cellular network gives null, and so does having no active network at all.
        Network.Active = new Network(TransportType.Cellular);
        Assert.Null(await wifi.GetHotspotAddress());
        // Network.Active is static and outlives the session, so it is cleared before the next
        // test.
        Network.Active = null;
        Assert.Null(await wifi.GetHotspotAddress());
    }

    [Fact]
    public void LockedVersion_StaysOnTheLockedPage()
    {
        // The callback runs after the server starts but before the phone starts, so the app sees
        // the locked version at launch.
        using var session = new Session(platform => platform.AppVersions.Single(v => v.VersionName == "version0").Locked = true);
        session.Shows<AppLockedPage>();
        session.Do("back");
        // On the locked page, neither back nor the menu can leave it.
        Assert.Equal("the menu is disabled", session.Phone.Do("menu Pay"));
        session.Shows<AppLockedPage>();
    }

    [Fact]
    public void Login_CatchesEmptyFields_ShowsTheServersRefusal_ThenLandsHome()
    {
        using var session = new Session();
        session.Shows<LoginPage>();
        // Only the username is filled in, so the empty-field check fires before any request is
        // sent.
        session.Do("type UserNameEntry ada", "tap LoginBtn");
        session.Sees("Please enter your username and password");
        session.Do("type PasswordEntry wrong", "tap LoginBtn");
        session.Sees("Wrong username or password");
        var auth = session.Phone.Services.GetRequiredService<Norvenor.AuthenticationService>();
        var api = auth.BaseAddress;
        // Pointing at a path that does not exist gives a response with no JSON, and the parser's
        // message appears on screen.
        auth.BaseAddress = new Uri(api, "missing/");
        session.Do("tap LoginBtn");
        session.Sees("The input does not contain any JSON tokens");
        // LoggingIn must be reset after the failure, or the next tap could not log in.
        Assert.False(auth.LoggingIn);
        auth.BaseAddress = api;
        session.Do("type PasswordEntry lovelace", "tap LoginBtn");
        session.Shows<MainPage>();
        session.Sees("Hi, Ada");
    }

    [Fact]
    public void Register_ShowsTheSignUpPage()
    {
        using var session = new Session();
        session.Shows<LoginPage>();
        session.Do("tap RegisterBtn");
        session.Sees($"(web {Contants.NorvenorUrl}user/register)");
    }

    [Fact]
    public void Dashboard_GreetsTheUser_AndListsTheBalances()
    {
        using var session = new Session();
        session.LogIn();
        session.Sees("Hi, Ada");
        // A row shows the balance with its symbol and code, then a second amount.
        session.Sees("| £ 500.00 GBP £ 0 GBP");
        session.Sees("| $ 250.00 USD $ 0 USD");
    }

    [Fact]
    public void Pay_SendsMoney_OrShowsTheRefusal()
    {
        using var session = new Session();
        session.LogIn();
        session.Do("tap PayStackLayout", "type PayNumberEntry 9999", "pick CurrencyEntry British Pound", "type AmountEntry 12.50", "tap SendPayment");
        Assert.True(session.Phone.WaitFor(() => ((PayPage)session.Phone.Shell.CurrentPage).FindByName<Label>("PayFeedback").Text == "No account found for pay number 9999"));
        session.Do("type PayNumberEntry 2001", "type AmountEntry 12.50", "tap SendPayment");
        session.Shows<PaymentSuccess>();
        session.Sees("You sent GBP 12.50 to Grace Hopper");
        // Account 2001 ends at 112.50 after receiving 12.50, so it held 100.00 before.
        Assert.Equal(112.50m, session.Platform.Accounts.Single(a => a.AccountNumber == "2001").DbtknBalance);
    }

    [Fact]
    public void Charge_AsksForACurrency_ShowsTheRefusal_OrTheSuccessPage()
    {
        using var session = new Session();
        session.LogIn();
        // No currency is picked, so the currency check is hit before the account lookup.
        session.Do("tap ChargeStackLayout", "type ChargeNumberEntry 9999", "type AmountEntry 5", "tap ChargePayment");
        session.Sees("Please select a currency");
        session.Do("pick CurrencyEntry British Pound", "tap ChargePayment");
        session.Sees("No account found for charge number 9999");
        // Only the number changes here; the picked currency and the amount of 5 stay on the page.
        session.Do("type ChargeNumberEntry 2001", "tap ChargePayment");
        session.Shows<ChargeUserSuccessPage>();
        session.Sees("Grace Hopper was charged GBP 5.00");
    }

    [Fact]
    public void Lend_AsksForACurrency_ShowsTheRefusal_LendsWithOne_AndSwitchesToSell()
    {
        using var session = new Session();
        session.LogIn();
        session.Do("tap LendStackLayout", "type PayNumberEntry 2001", "type AmountEntry 20", "tap LendMoney");
        session.Sees("Please select a currency");
        // Toggling switches the page to selling, which removes the LendMoney button; the second
        // toggle on the next line brings it back.
        session.Do("toggle lendSwitch");
        session.Sees("Sell against your own money");
        Assert.DoesNotContain("LendMoney", session.Screen);
        // 600 is more than the 500.00 GBP balance shown on the dashboard, so the server refuses
        // with not enough funds.
        session.Do("toggle lendSwitch", "pick CurrencyEntry British Pound", "type AmountEntry 600", "tap LendMoney");
        session.Sees("Not enough funds");
        session.Do("type AmountEntry 20", "tap LendMoney");
        session.Shows<LendSuccessPage>();
        session.Sees("You lent GBP 20.00 to Grace Hopper");
    }

    [Fact]
    public void Deposit_ShowsThePlatformsDepositPage()
    {
        using var session = new Session();
        session.LogIn();
        session.Do("tap DespositBtn");
        session.Sees($"(web {Contants.NorvenorUrl}user/desposit)");
    }

    [Fact]
    public void Sell_ChargesTheBuyerForTheItem()
    {
        using var session = new Session();
        session.LogIn();
        session.Do("tap SellStackLayout", "type ItemEntry Bicycle", "type ChargeNumberEntry 2001", "pick CurrencyEntry British Pound", "type AmountEntry 40", "tap SellItem");
        session.Shows<ChargeUserSuccessPage>();
        session.Sees("Grace Hopper was charged GBP 40.00");
        // Selling records exactly one charge, with the item name as its reason.
        Assert.Equal("Bicycle", session.Platform.Charges.Single().Reason);
    }

    [Fact]
    public void SessionEnd_LogsOut_AndHomeSendsToLogin()
    {
        using var session = new Session();
        session.LogIn();
        // Clearing the server's tokens makes the phone's token invalid, so the next payment fails
        // and the app logs out; back then lands on the login page.
        session.Platform.Tokens.Clear();
        session.Do("tap PayStackLayout", "type PayNumberEntry 2001", "pick CurrencyEntry British Pound", "type AmountEntry 1", "tap SendPayment");
        Assert.True(session.Phone.WaitFor(() => !session.Phone.Services.GetRequiredService<Norvenor.AuthenticationService>().LoggedIn));
        session.Do("back");
        session.Shows<LoginPage>();
    }
}
