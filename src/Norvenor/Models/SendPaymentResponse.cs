/*
 * Result of PayUserAsync; after a caught failure, Message holds the exception text.
 */
namespace DravoVo.Norvenor.Models
{
    public class SendPaymentResponse
    {

        public bool Success { get; set; }

        public string? Message { get; set; }
    }
}
