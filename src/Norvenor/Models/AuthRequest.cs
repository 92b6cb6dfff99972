/*
 * Login request body; LoginAsync fills Email or Username, plus Password.
 */
namespace DravoVo.Norvenor.Models
{
    public class AuthRequest
    {
        public string? Email { get; set; }

        public string? Username { get; set; }

        public string? Password { get; set; }
    }
}
