namespace DravoVo.Norvenor.Models
{
    /// <summary>
    /// Serialized as the body of the "lend" request.
    /// </summary>
    internal class LendMoneyRequest
    {
        /// <summary>
        /// Destination Currency
        /// </summary>
        public string? Currency { get; set; }

        /// <summary>
        /// Recepient's Account Phone Number or Account Number
        /// </summary>
        public string? PayNumber { get; set; }

        /// <summary>
        /// Amount being sent. Value must have a maximum of 2 decimal places
        /// </summary>
        public decimal Amount { get; set; }
    }
}
