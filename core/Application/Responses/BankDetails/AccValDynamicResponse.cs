/*
 * Wraps a result of type T together with a success flag.
 */
namespace SelviNex.Application.Responses.BankDetails
{
    public class AccValDynamicResponse<T>
    {
        public bool Succeeded { get; set; }

        /// <summary>
        /// Messages is a single string, not a list, so at most one message travels with the result.
        /// </summary>
        public string Messages { get; set; }

        public T Data { get; set; }
    }
}
