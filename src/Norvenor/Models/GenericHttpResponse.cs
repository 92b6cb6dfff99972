/*
 * Shared result shape; PostRequestAsync writes Message by reflection when a request fails.
 */
namespace DravoVo.Norvenor.Models
{
    public class GenericHttpResponse
    {

        public bool Success { get; set; }

        public string Message { get; set; }

        public string? ErrorName { get; set; }
    }
}
