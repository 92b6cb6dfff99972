/*
 * One account from the accounts endpoint with its currency and balances; GetAccountsAsync requests
 * it with balance=true.
 */
namespace DravoVo.Norvenor.Models
{
    public class UserAccountResponse
    {
        public string? AccountNumber { get; set; }

        public string? UserName { get; set; }

        public Currency? Currency { get; set; }

        public decimal DBTKNBalance { get; set; }

        public decimal INVTKNBalance { get; set; }

        public decimal TotalBalance { get; set; }
    }
}
