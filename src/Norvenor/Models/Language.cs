/*
 * Entry of the language list that NorvenorService reads from the packaged Languages.txt.
 */
namespace DravoVo.Norvenor.Models
{
    public class Language
    {
        public string? Title { get; set; }

        public string? Flag { get; set; }

        public string? SystemName { get; set; }

        public string? LocaleTitle { get; set; }
    }
}
