/*
 * Login result parsed from either a success or an error body; Token supplies the bearer header for
 * NorvenorService calls.
 */
namespace DravoVo.Norvenor.Models
{
    public class AuthResponse
    {
        public bool Success { get; set; }

        public string? Message { get; set; }

        public string? Username { get; set; }

        public string? FirstName { get; set; }

        public string? LastName { get; set; }

        public string? Email { get; set; }

        public string? Token { get; set; }
    }
}
