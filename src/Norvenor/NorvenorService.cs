/*
 * Wraps the Norvenor API calls made after login and the lookup lists shipped in the app package.
 * Each request builds a fresh HttpClient on BaseAddress, with the bearer token read from the
 * shared AuthenticationService's AuthResponse when the call starts. The constructor starts loading
 * currencies and languages without awaiting, so the lists may still be empty right after
 * construction. Failures come back as a Message on the result, as null, or, for some 401 and 403
 * responses, as NorvenorUnauthorizedLoginException.
 */
using DravoVo.Norvenor.Exceptions;
using DravoVo.Norvenor.Models;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;

namespace DravoVo.Norvenor
{
    /// <summary>
    /// Calls the Norvenor API with the bearer token from the shared AuthenticationService and
    /// serves the currency and language lists packaged with the app.
    /// </summary>
    public class NorvenorService
    {
        /// <summary>
        /// This is the same singleton that LoginAsync writes to, and it is read on every call for
        /// the current token.
        /// </summary>
        private readonly AuthenticationService _authenticationService;
        /// <summary>
        /// Caches the first non-null account fetch; nothing in this class resets it, so later calls
        /// get it whatever limit they pass.
        /// </summary>
        List<UserAccountResponse> Accounts;
        /// <summary>
        /// Relative paths such as "pay" and "accounts/get" resolve beneath this "api/" segment.
        /// </summary>
        public Uri BaseAddress { get; set; } = new Uri($"{Contants.NorvenorAPI}api/");

        /// <summary>
        /// SetupData replaces these lists rather than filling them, so a reference taken before
        /// loading ends keeps pointing at the old empty list.
        /// </summary>
        public List<Currency> Currencies = new List<Currency>();
        public List<Language> Languages = new List<Language>();


        public NorvenorService(AuthenticationService authenticationService)
        {
            _authenticationService = authenticationService;
            try
            {
                // SetupData is started without being awaited, so construction finishes before the
                // lists are loaded.
                SetupData();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Currencies load before languages. A missing file makes ReadEmbeddedJsonFileAsync return
        /// null, Deserialize then throws on null input, and that list and any after it keep their
        /// earlier values.
        /// </summary>
        private async void SetupData()
        {
            var currencyJson = await ReadEmbeddedJsonFileAsync("Currencies.txt");

            Currencies = JsonSerializer.Deserialize<List<Currency>>( currencyJson);

            var languageJson = await ReadEmbeddedJsonFileAsync("Languages.txt");

            Languages = JsonSerializer.Deserialize<List<Language>>(languageJson);

        }


        /// <summary>
        /// Returns the live list, not a copy.
        /// </summary>
        public List< Currency > GetCurrencies()
        {
            return Currencies;
        }

        /// <summary>
        /// Fetches once and caches the result. For example, limit 5 requests
        /// "accounts/get?balance=true&amp;limit=5". A non-success status other than 401 or 403, or
        /// a transport error, returns null and leaves the cache empty, so the next call tries
        /// again.
        /// </summary>
        public async Task<List<UserAccountResponse>> GetAccountsAsync(int limit)
        {
            if (Accounts == null)
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = BaseAddress;
                    // AuthResponse must already be set by LoginAsync or Logout, because it starts
                    // out null.
                    httpClient.DefaultRequestHeaders.Authorization =  new AuthenticationHeaderValue("Bearer", _authenticationService.AuthResponse.Token);

                    try
                    {
                        HttpResponseMessage response = await httpClient.GetAsync("accounts/get?balance=true&limit=" + limit.ToString());
                        await response.Content.ReadAsStringAsync();

                        try
                        {
                            // A non-success status throws into the handler below: 401 or 403 ends
                            // the login, any other leaves a null result.
                            response.EnsureSuccessStatusCode();
                            // A JSON body of null leaves Accounts null, so the next call fetches
                            // again.
                            Accounts = await response.Content.ReadFromJsonAsync<List<UserAccountResponse>>();
                        }
                        catch (Exception ex)
                        {
                            // Only these two statuses become the login exception; any other
                            // failure falls through and returns the still-null cache.
                            if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized || response.StatusCode == System.Net.HttpStatusCode.Forbidden)
                            {
                                throw new NorvenorUnauthorizedLoginException("Unauthorized login");
                            }
                        }
                        return Accounts;

                    }
                    catch (Exception e) when (e is not NorvenorUnauthorizedLoginException)
                    {
                        // The filter lets NorvenorUnauthorizedLoginException reach the caller;
                        // everything else is logged and turned into null.
                        Console.WriteLine($"Request error: {e.Message}");
                        return null;
                    }
                }
            }
            else
            {
                return Accounts;
            }
        }

        /// <summary>
        /// Live list reference, replaced once SetupData has read Languages.txt.
        /// </summary>
        public List< Language > GetLanguages()
        {
            return Languages;
        }

        /// <summary>
        /// Opens a file packaged with the app by name and returns all its text; any failure, such
        /// as a missing file, is logged with the file name and returns null.
        /// </summary>
        private async Task<string> ReadEmbeddedJsonFileAsync(string fileName)
        {
            try
            {
                using var stream = await FileSystem.OpenAppPackageFileAsync(fileName);
                using var reader = new StreamReader(stream);
                return reader.ReadToEnd();
            }
            catch (Exception ex)
            {
                Console.WriteLine(fileName + " : " + ex.Message);
                return null;
            }
        }


        /// <summary>
        /// Posts a payment to "pay"; on a non-success status it tries to read the body as the same
        /// response type, and turns a 401 or 403 with an unreadable body into
        /// NorvenorUnauthorizedLoginException.
        /// </summary>
        internal async Task<SendPaymentResponse> PayUserAsync(SendPaymentRequest request)
        {
            // Starts as an empty response with Success false, so a caught failure still returns an
            // object carrying the error text.
            var res = new SendPaymentResponse();
            using (HttpClient httpClient = new HttpClient())
            {
                httpClient.BaseAddress = BaseAddress;
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _authenticationService.AuthResponse.Token);

                HttpContent httpContent = new StringContent(JsonSerializer.Serialize(request), Encoding.UTF8, "application/json");
                httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Content-Type", "application/json; charset=utf-8");

                try
                {
                    HttpResponseMessage response = await httpClient.PostAsync("pay", httpContent);
                    if (response.IsSuccessStatusCode)
                    {

                        response.EnsureSuccessStatusCode();
                        res = await response.Content.ReadFromJsonAsync<SendPaymentResponse>();

                    }
                    else
                    {
                        try
                        {
                            await response.Content.ReadAsStringAsync();
                            res = await response.Content.ReadFromJsonAsync<SendPaymentResponse>();
                        }
                        catch (Exception ex)
                        {
                            if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized || response.StatusCode == System.Net.HttpStatusCode.Forbidden)
                            {
                                throw new NorvenorUnauthorizedLoginException("Unauthorized login");
                            }
                            // Other statuses with an unreadable body keep the empty result plus
                            // the parse error's message; for example, a 500 with an HTML page
                            // returns Success false.
                            res.Message = ex.Message;
                        }

                    }
                }
                catch (Exception hre) when (hre is not NorvenorUnauthorizedLoginException)
                {
                    Console.WriteLine("\nException Caught!");
                    Console.WriteLine("Message :{0} ", hre.Message);
                    // Transport failures such as no network end here, with Success false and the
                    // exception message.
                    res.Message = hre.Message;
                }
                return res;
            }
        }

        /// <summary>
        /// Same request and error flow as PayUserAsync, posting to "lend" and reading a
        /// LendMoneyResponse.
        /// </summary>
        internal async Task<LendMoneyResponse> LendMoneyAsync(LendMoneyRequest request)
        {
            var res = new LendMoneyResponse();
            using (HttpClient httpClient = new HttpClient())
            {
                httpClient.BaseAddress = BaseAddress;
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _authenticationService.AuthResponse.Token);

                HttpContent httpContent = new StringContent(JsonSerializer.Serialize(request), Encoding.UTF8, "application/json");
                httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Content-Type", "application/json; charset=utf-8");

                try
                {
                    HttpResponseMessage response = await httpClient.PostAsync("lend", httpContent);
                    if (response.IsSuccessStatusCode)
                    {

                        response.EnsureSuccessStatusCode();
                        res = await response.Content.ReadFromJsonAsync<LendMoneyResponse>();

                    }
                    else
                    {
                        try
                        {
                            await response.Content.ReadAsStringAsync();
                            res = await response.Content.ReadFromJsonAsync<LendMoneyResponse>();
                        }
                        catch (Exception ex)
                        {
                            if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized || response.StatusCode == System.Net.HttpStatusCode.Forbidden)
                            {
                                throw new NorvenorUnauthorizedLoginException("Unauthorized login");
                            }
                            res.Message = ex.Message;
                        }

                    }
                }
                catch (Exception hre) when (hre is not NorvenorUnauthorizedLoginException)
                {
                    Console.WriteLine("\nException Caught!");
                    Console.WriteLine("Message :{0} ", hre.Message);
                    res.Message = hre.Message;
                }
                return res;
            }
        }

        /// <summary>
        /// Generic form of the same flow: it posts any serializable body to a relative path and
        /// parses the reply as Response, which needs a parameterless constructor for the fallback
        /// instance. Failure text goes through SetPropertyValue under the name "Message", so it
        /// appears only when Response has a writable Message property, as GenericHttpResponse does.
        /// Otherwise the caller gets a default instance with no error text.
        /// </summary>
        public async Task<Response> PostRequestAsync<Response, Post>(string path, Post request) where Response : new()
        {
            var res = new Response();
            using (HttpClient httpClient = new HttpClient())
            {
                httpClient.BaseAddress = BaseAddress;
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _authenticationService.AuthResponse.Token);

                HttpContent httpContent = new StringContent(JsonSerializer.Serialize(request), Encoding.UTF8, "application/json");
                httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Content-Type", "application/json; charset=utf-8");

                try
                {
                    HttpResponseMessage response = await httpClient.PostAsync(path, httpContent);
                    if (response.IsSuccessStatusCode)
                    {

                        response.EnsureSuccessStatusCode();
                        res = await response.Content.ReadFromJsonAsync<Response>();

                    }
                    else
                    {
                        try
                        {
                            await response.Content.ReadAsStringAsync();
                            res = await response.Content.ReadFromJsonAsync<Response>();
                        }
                        catch (Exception ex)
                        {
                            if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized || response.StatusCode == System.Net.HttpStatusCode.Forbidden)
                            {
                                throw new NorvenorUnauthorizedLoginException("Unauthorized login");
                            }
                            SetPropertyValue(res, nameof(ex.Message), ex.Message);
                        }

                    }
                }
                catch (Exception hre) when (hre is not NorvenorUnauthorizedLoginException)
                {
                    Console.WriteLine("\nException Caught!");
                    Console.WriteLine("Message :{0} ", hre.Message);
                    SetPropertyValue(res, nameof( hre.Message), hre.Message); 
                }
                return res;
            }

        }

        /// <summary>
        /// Sets a public property by name through reflection and does nothing when that property is
        /// missing or read-only; SetValue throws if the value's type does not fit the property.
        /// </summary>
        public static void SetPropertyValue(object obj, string propertyName, object value)
        {
            var property = obj.GetType().GetProperty(propertyName);
            if (property != null && property.CanWrite)
            {
                property.SetValue(obj, value, null);
            }
        }

    }
}
