namespace DravoVo.Norvenor.Models
{
    /// <summary>
    /// Sent as JSON to the charge endpoint; the property names form the request body.
    /// </summary>
    public class ChargeUserRequest
    {
        // <summary>
        /// User's Registered First Name
        /// </summary>
        public string? FirstName { get; set; }

        // <summary>
        /// User's Registered Last Name
        /// </summary>
        public string? LastName { get; set; }

        // <summary>
        /// User's Email address
        /// </summary>
        public string? Email { get; set; }

        // <summary>
        /// User's Account Phone Number or Account Number
        /// </summary>
        public string? ChargeNumber { get; set; }

        /// <summary>
        /// Amount being sent. Value must have a maximum of 2 decimal places
        /// </summary>
        public decimal Amount { get; set; }

        /// <summary>
        /// Destination Currency
        /// </summary>
        public string? Currency { get; set; }

        /// <summary>
        /// Reason can only be set inside this assembly.
        /// </summary>
        public string? Reason { get; internal set; }
    }
}
