/*
 * Wraps a payload with a result string; the two factories set it to "OK" or "InvalidCredential"
 * and pass the data through unchanged.
 */
namespace telrizo.FOMO.Core.DTO
{
    public class APIResponseData<T>
    {
        public string Result;
        public T Data;

        public static APIResponseData<T> OK(T data) { return new APIResponseData<T> { Result = "OK", Data = data }; }
        public static APIResponseData<T> InvalidCredential(T data) { return new APIResponseData<T> { Result = "InvalidCredential", Data = data }; }
    }
}
