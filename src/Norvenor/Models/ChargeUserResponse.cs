/*
 * Charge result carrying GenericHttpResponse's Success, Message and ErrorName, adding nothing.
 */
namespace DravoVo.Norvenor.Models
{
    public class ChargeUserResponse : GenericHttpResponse
    {
    }
}
