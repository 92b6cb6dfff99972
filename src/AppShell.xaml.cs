using System.Net.Http.Json;
using DravoVo.About;
using DravoVo.Auth;
using DravoVo.Data.Models;

namespace DravoVo
{
    /// <summary>
    /// Contains constant string values related to the Norvenor Mobile Application.
    /// </summary>
    public static class Contants
    {
        /// <summary>
        /// Gets or sets the base URL for Norvenor user APIs.
        /// </summary>
        /// <value>
        /// A URL string pointing to the user API on the Norvenor platform.
        /// </value>
        public static string NorvenorAPI { get; set; } = "https://norvenor.example/user/";

        /// <summary>
        /// Gets or sets the primary URL for the Norvenor platform.
        /// </summary>
        /// <value>
        /// A URL string pointing to the Norvenor platform.
        /// </value>
        public static string NorvenorUrl { get; set; } = "https://norvenor.example/";

        /// <summary>
        /// Gets or sets the current application version.
        /// </summary>
        /// <value>
        /// A number representing the application version.
        /// </value>
        public static double Version { get; set; } = 0.0;
        /// <summary>
        /// Used as a path segment in the startup release-information request.
        /// </summary>
        public static string VersionName { get; set; } = "version0";
    }

    /// <summary>
    /// Represents the main shell of the Norvenor application.
    /// </summary>
    public partial class AppShell : Shell
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AppShell"/> class.
        /// </summary>
        public AppShell()
        {
            InitializeComponent();

            // Register routes
            Routing.RegisterRoute("LoginPage", typeof(LoginPage));
            // These routes are not flyout items, so they are reached only by route navigation.
            Routing.RegisterRoute("AppLockedPage", typeof(AppLockedPage));

            // This call is not awaited, so the constructor returns before the request finishes.
            CheckLockStatusAsync();
        }

        private async void CheckLockStatusAsync()
        {
            // Exceptions from an async void method would otherwise crash the process, so every
            // failure is caught here.
            try
            {
                using var httpClient = new HttpClient();
                // The installed version is identified by VersionName, not by the numeric Version.
                var response = await httpClient.GetAsync($"{Contants.NorvenorUrl}platform/app/android/{Contants.VersionName}/get");

                // A non-success status is skipped silently, and no error is raised.
                if (response.IsSuccessStatusCode)
                {
                    var versions = await response.Content.ReadFromJsonAsync<List<PlatformAppVersion>>();
                    if (versions.Any(v => v.Locked))
                    {
                        await GoToAsync("AppLockedPage");
                    }
                }

            }
            catch (Exception)
            {
            }
        }
    }
}
