/*
 * Signs a user in against the Norvenor API and keeps the outcome for the rest of the app.
 * LoginAsync posts the credentials, stores the parsed AuthResponse, whose Token NorvenorService
 * sends, and sets the LoggedIn and LoggingIn flags. Logout resets them. EnsureLoggedInAsync sends
 * the user to the login page through Shell when not logged in. Only UserName and Password raise
 * change notifications.
 */
using DravoVo.Norvenor.Models;
using System.ComponentModel;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace DravoVo.Norvenor
{
    /// <summary>
    /// Holds the login state and the token that NorvenorService reads for its bearer header, so it
    /// must be shared as one instance.
    /// </summary>
    public class AuthenticationService : INotifyPropertyChanged
    {
        private string _userName;
        private string _password;
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string UserName
        {
            get => _userName;
            set
            {
                // Notifies only on a real change, so assigning the same string again raises no
                // event.
                if (_userName != value)
                {
                    _userName = value;
                    OnPropertyChanged(nameof(UserName));
                }
            }
        }

        public string Password
        {
            get => _password;
            set
            {
                if (_password != value)
                {
                    _password = value;
                    OnPropertyChanged(nameof(Password));
                }
            }
        }

        public string Token { get ; set; }

        public bool LoggingIn { get; set; }

        public bool LoggedIn { get; set; }

        public string LoginStatus { get; set; }
            
        public AuthResponse AuthResponse { get; set; }

        /// <summary>
        /// Contants.NorvenorAPI must end with a slash, or "api/" would not be joined as a path
        /// segment.
        /// </summary>
        public Uri BaseAddress { get; set; } = new Uri($"{Contants.NorvenorAPI}api/");


        public AuthenticationService()
        {
        }

        /// <summary>
        /// Returns LoggedIn as read after navigation returns, so it does not wait for the user to
        /// sign in on LoginPage. When not logged in, it pauses briefly first.
        /// </summary>
        public async Task< bool> EnsureLoggedInAsync()
        {
            if (!LoggedIn)
            {
                await Task.Delay(100);
                try
                {
                    // A navigation error is only written to the console, and the method still
                    // returns.
                    await Shell.Current.GoToAsync($"LoginPage");
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
            return LoggedIn;

        }

        public bool IsValidEmail(string email)
        {
            string pattern = @"^[^@\s]+@[^@\s]+\.[^@\s]+$";
            return Regex.IsMatch(email, pattern);
        }

        public async Task<AuthResponse> LoginAsync(string username, string password)
        {
            // This preset failure response is what callers get when any step of the request
            // throws.
            AuthResponse = new AuthResponse() { Success = false, Message = "Login failed. Check your network" };
            LoggedIn = false;
            LoggingIn = true;

            using (HttpClient httpClient = new HttpClient())
            {
                httpClient.BaseAddress = BaseAddress;

                var authRequest = new AuthRequest();
                if (IsValidEmail(username))
                {
                    authRequest.Email = username;
                }
                else
                {
                    authRequest.Username = username;
                }
                authRequest.Password = password;

                HttpContent httpContent = new StringContent(JsonSerializer.Serialize(authRequest), Encoding.UTF8, "application/json");
                httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Content-Type", "application/json; charset=utf-8");

                try
                {
                    HttpResponseMessage response = await httpClient.PostAsync("auth/authenticate", httpContent);
                    
                    if (response.IsSuccessStatusCode)
                    {
                        response.EnsureSuccessStatusCode();

                        AuthResponse = await response.Content.ReadFromJsonAsync<AuthResponse>();
                        // The parsed body replaces the preset response, including the Token used
                        // as the bearer by NorvenorService.
                        LoggingIn = false;
                        LoggedIn = true;
                        LoginStatus = "LOGGED IN!";

                    }
                    else
                    {
                         await response.Content.ReadAsStringAsync();
                        // Error bodies are also parsed as AuthResponse; a non-JSON error body throws
                        // here, and the handler below returns its message.
                        AuthResponse = await response.Content.ReadFromJsonAsync<AuthResponse>();
                    }
                }
                catch (Exception hre)
                {
                    Console.WriteLine("\nException Caught!");
                    Console.WriteLine("Message :{0} ", hre.Message);
                    // Reaching here leaves the preset response in place, so Success stays false,
                    // LoggedIn stays false and only Message becomes the exception text.
                    AuthResponse.Message = hre.Message;
                }
                LoggingIn = false;
            }

            return AuthResponse;

        }

        /// <summary>
        /// LoginStatus, UserName and Password keep their values.
        /// </summary>
        public void Logout()
        {
            // Replacing the response also clears the token used by NorvenorService.
            this.AuthResponse = new AuthResponse();
            LoggedIn = false;
        }
    }
}
