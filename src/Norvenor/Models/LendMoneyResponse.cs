/*
 * Result of LendMoneyAsync; after a caught failure, Message holds the exception text.
 */
namespace DravoVo.Norvenor.Models
{
    public class LendMoneyResponse
    {
        public bool Success { get; set; }

        public string? Message { get; set; }
    }
}
