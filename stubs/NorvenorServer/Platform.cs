// Stand-in for the Norvenor platform: its data, held in memory, and the routes that serve it.
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Text.Json;

namespace NorvenorServer;

public record Currency(string Title, string CurrencyName, string CurrencySymbol);
public record User(string Username, string Email, string Password, string FirstName, string LastName, string Phone);
public record Loan(string Lender, string BorrowerAccount, string Currency, decimal Amount);
public record Charge(string Charger, string ChargedAccount, string Currency, decimal Amount, string Reason);

public class Account
{
    public string AccountNumber { get; set; }
    public string UserName { get; set; }
    public string Currency { get; set; }
    public decimal DbtknBalance { get; set; }
    public decimal InvtknBalance { get; set; }
}

public class AppVersion
{
    public string VersionName { get; set; }
    public bool Locked { get; set; }
}

public record PaymentRequest(string Currency, string PayNumber, string ChargeNumber, decimal Amount, string Reason);

public class Platform
{
    public List<Currency> Currencies { get; set; } = [];
    public List<User> Users { get; set; } = [];
    public List<Account> Accounts { get; set; } = [];
    public List<AppVersion> AppVersions { get; set; } = [];
    public List<Loan> Loans { get; } = [];
    public List<Charge> Charges { get; } = [];
    /// <summary>The tokens of logged-in users, each naming its user.</summary>
    public Dictionary<string, string> Tokens { get; } = [];

    public static Platform Load(string path) =>
        JsonSerializer.Deserialize<Platform>(File.ReadAllText(path), JsonSerializerOptions.Web);

    /// <summary>The server with its data from seed.json beside it; args as for any ASP.NET Core program (--urls).</summary>
    public static WebApplication CreateServer(string[] args)
    {
        var platform = Load(Path.Combine(AppContext.BaseDirectory, "seed.json"));
        var builder = WebApplication.CreateBuilder(args);
        builder.Services.AddSingleton(platform);
        var app = builder.Build();
        platform.MapRoutes(app);
        return app;
    }

    User FindUser(string name) => Users.FirstOrDefault(u => u.Username == name);

    /// <summary>A pay or charge number is an account number, or a user's phone number with the currency.</summary>
    Account FindAccount(string number, string currency) =>
        Accounts.FirstOrDefault(a => a.AccountNumber == number)
        ?? Accounts.FirstOrDefault(a => a.Currency == currency && FindUser(a.UserName)?.Phone == number);

    string FullName(Account account) => FindUser(account.UserName) is { } u ? $"{u.FirstName} {u.LastName}" : account.AccountNumber;

    static string Money(string currency, decimal amount) => $"{currency} {amount.ToString("0.00", CultureInfo.InvariantCulture)}";

    /// <summary>The checks of a transfer from the user; null when it may go ahead, else the reason.</summary>
    string CheckTransfer(string user, PaymentRequest request, string number, out Account from, out Account to)
    {
        to = FindAccount(number, request.Currency);
        from = Accounts.FirstOrDefault(a => a.UserName == user && a.Currency == request.Currency);
        if (to == null)
            return $"No account found for pay number {number}";
        if (from == null)
            return $"You have no {request.Currency} account";
        if (request.Amount <= 0)
            return "The amount must be above zero";
        if (from.DbtknBalance < request.Amount)
            return "Not enough funds";
        return null;
    }

    static IResult Reply(bool success, string message, string errorName = null) =>
        Results.Json(new { success, message, errorName }, statusCode: success ? 200 : 400);

    void MapRoutes(WebApplication app)
    {
        app.MapPost("/user/api/auth/authenticate", (AuthBody body) =>
        {
            lock (this)
            {
                var user = Users.FirstOrDefault(u => (u.Username == body.Username || u.Email == body.Email) && u.Password == body.Password);
                if (user == null)
                    return Results.Json(new { success = false, message = "Wrong username or password" }, statusCode: 401);
                var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24));
                Tokens[token] = user.Username;
                return Results.Json(new
                {
                    success = true, message = "Logged in", username = user.Username, firstName = user.FirstName,
                    lastName = user.LastName, email = user.Email, token
                });
            }
        });

        var api = app.MapGroup("/user/api").AddEndpointFilter(async (context, next) =>
        {
            var header = context.HttpContext.Request.Headers.Authorization.ToString();
            lock (this)
            {
                if (!header.StartsWith("Bearer ") || !Tokens.TryGetValue(header["Bearer ".Length..], out var user))
                    return Results.StatusCode(401);
                context.HttpContext.Items["user"] = user;
            }
            return await next(context);
        });
        static string UserOf(HttpContext context) => (string)context.Items["user"];

        api.MapGet("/accounts/get", (HttpContext context, int limit) =>
        {
            lock (this)
                return Results.Json(Accounts.Where(a => a.UserName == UserOf(context)).Take(limit).Select(a => new
                {
                    accountNumber = a.AccountNumber, userName = a.UserName,
                    currency = Currencies.FirstOrDefault(c => c.CurrencyName == a.Currency),
                    dbtknBalance = a.DbtknBalance, invtknBalance = a.InvtknBalance,
                    totalBalance = a.DbtknBalance + a.InvtknBalance
                }).ToList());
        });

        api.MapPost("/pay", (HttpContext context, PaymentRequest request) =>
        {
            lock (this)
            {
                var refusal = CheckTransfer(UserOf(context), request, request.PayNumber, out var from, out var to);
                if (refusal != null)
                    return Reply(false, refusal);
                from.DbtknBalance -= request.Amount;
                to.DbtknBalance += request.Amount;
                return Reply(true, $"You sent {Money(request.Currency, request.Amount)} to {FullName(to)}");
            }
        });

        api.MapPost("/lend", (HttpContext context, PaymentRequest request) =>
        {
            lock (this)
            {
                var refusal = CheckTransfer(UserOf(context), request, request.PayNumber, out var from, out var to);
                if (refusal != null)
                    return Reply(false, refusal);
                from.DbtknBalance -= request.Amount;
                from.InvtknBalance += request.Amount;
                to.DbtknBalance += request.Amount;
                Loans.Add(new Loan(UserOf(context), to.AccountNumber, request.Currency, request.Amount));
                return Reply(true, $"You lent {Money(request.Currency, request.Amount)} to {FullName(to)}");
            }
        });

        api.MapPost("/charges", (HttpContext context, PaymentRequest request) =>
        {
            lock (this)
            {
                var to = FindAccount(request.ChargeNumber, request.Currency);
                if (to == null)
                    return Reply(false, $"No account found for charge number {request.ChargeNumber}", "AccountNotFound");
                if (request.Amount <= 0)
                    return Reply(false, "The amount must be above zero", "InvalidAmount");
                Charges.Add(new Charge(UserOf(context), to.AccountNumber, request.Currency, request.Amount, request.Reason));
                return Reply(true, $"{FullName(to)} was charged {Money(request.Currency, request.Amount)}");
            }
        });

        app.MapGet("/platform/app/android/{versionName}/get", (string versionName) =>
        {
            lock (this)
                return Results.Json(AppVersions.Where(v => v.VersionName == versionName).ToList());
        });

        app.MapGet("/user/desposit", () => Page("Deposit funds", DepositForm));
        app.MapPost("/user/desposit", (HttpRequest request) =>
        {
            var form = request.Form;
            lock (this)
            {
                var account = Accounts.FirstOrDefault(a => a.AccountNumber == form["accountNumber"]);
                if (account == null)
                    return Page("Deposit refused", $"<p>No account {WebUtility.HtmlEncode(form["accountNumber"])}</p>" + DepositForm);
                if (!decimal.TryParse(form["amount"], NumberStyles.Number, CultureInfo.InvariantCulture, out var amount) || amount <= 0)
                    return Page("Deposit refused", "<p>The amount must be above zero</p>" + DepositForm);
                account.DbtknBalance += amount;
                return Page("Deposit made", $"<p>Account {account.AccountNumber} balance: {Money(account.Currency, account.DbtknBalance)}</p>");
            }
        }).DisableAntiforgery();

        app.MapGet("/user/register", () => Page("Sign up", RegisterForm));
        app.MapPost("/user/register", (HttpRequest request) =>
        {
            var form = request.Form;
            string[] fields = ["username", "email", "firstName", "lastName", "phone", "password"];
            if (fields.FirstOrDefault(f => string.IsNullOrWhiteSpace(form[f])) is { } empty)
                return Page("Sign-up refused", $"<p>Please fill in {empty}</p>" + RegisterForm);
            lock (this)
            {
                if (FindUser(form["username"]) != null)
                    return Page("Sign-up refused", "<p>That username is taken</p>" + RegisterForm);
                Users.Add(new User(form["username"], form["email"], form["password"], form["firstName"], form["lastName"], form["phone"]));
                var number = (Accounts.Max(a => int.Parse(a.AccountNumber)) + 1).ToString();
                Accounts.Add(new Account { AccountNumber = number, UserName = form["username"], Currency = "GBP" });
                return Page("Welcome", $"<p>Your GBP account number is {number}</p>");
            }
        }).DisableAntiforgery();
    }

    const string DepositForm = """
        <form method="post"><label>Account number <input name="accountNumber"></label>
        <label>Amount <input name="amount"></label><button>Deposit</button></form>
        """;

    const string RegisterForm = """
        <form method="post"><label>Username <input name="username"></label>
        <label>E-mail <input name="email"></label><label>First name <input name="firstName"></label>
        <label>Last name <input name="lastName"></label><label>Phone <input name="phone"></label>
        <label>Password <input name="password" type="password"></label><button>Sign up</button></form>
        """;

    static IResult Page(string title, string body) =>
        Results.Content($"<!DOCTYPE html><html><head><title>{title}</title></head><body><h1>{title}</h1>{body}</body></html>", "text/html");

    public record AuthBody(string Email, string Username, string Password);
}
