/*
 * Deserializes an HTTP response body into the shared Result wrappers with web defaults, so
 * camelCase JSON binds to the PascalCase properties.
 */
using SelviNex.Shared.Wrapper;
using System.Net.Http.Json;
using System.Text.Json;

namespace SelviNex.Client.Infrastructure.Extensions
{
    internal static class ResultExtensions
    {
        /// <summary>
        /// One options instance is reused across calls rather than built for each response.
        /// </summary>
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions(JsonSerializerDefaults.Web);

        internal static async Task<IResult<T>> ToResult<T>(this HttpResponseMessage response)
        {
            return await response.Content.ReadFromJsonAsync<Result<T>>(Options);
        }

        internal static async Task<IResult> ToResult(this HttpResponseMessage response)
        {
            return await response.Content.ReadFromJsonAsync<Result>(Options);
        }
    }
}
