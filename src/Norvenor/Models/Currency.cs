/*
 * Currency entry. SymbolTitle is the symbol then the title with no space, so "$" and "USD" give
 * "$USD".
 */
namespace DravoVo.Norvenor.Models
{
    public class Currency
    {
        public string? Title { get; set; }

        public string? CurrencyName { get; set; }

        public string? CurrencySymbol { get; set; }

        public string? SymbolTitle
        {
            get
            {
                return CurrencySymbol + Title;
            }
        }
    }
}
