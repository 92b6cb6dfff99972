/*
 * NorvenorService throws this on some 401 or 403 responses, and its catch filters let it pass
 * through to the caller.
 */
namespace DravoVo.Norvenor.Exceptions
{
    public class NorvenorUnauthorizedLoginException : Exception
    {
        public NorvenorUnauthorizedLoginException() { }

        public NorvenorUnauthorizedLoginException(string message)
            : base(message) { }

        public NorvenorUnauthorizedLoginException(string message, Exception inner)
            : base(message, inner) { }
    }
}
