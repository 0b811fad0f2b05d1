// Replacement for the Blazored.SessionStorage package (see ISessionStorageService.cs).
using Microsoft.JSInterop;

namespace Blazored.SessionStorage
{
    public class SessionStorageService : ISessionStorageService
    {
        private readonly IJSRuntime _jsRuntime;

        public SessionStorageService(IJSRuntime jsRuntime)
        {
            _jsRuntime = jsRuntime;
        }

        public ValueTask<string> GetItemAsStringAsync(string key) => _jsRuntime.InvokeAsync<string>("sessionStorage.getItem", key);

        /// <summary>
        /// Unlike the library, blank keys and null data don't throw.
        /// </summary>
        public ValueTask SetItemAsStringAsync(string key, string data) => _jsRuntime.InvokeVoidAsync("sessionStorage.setItem", key, data);

        public ValueTask RemoveItemAsync(string key) => _jsRuntime.InvokeVoidAsync("sessionStorage.removeItem", key);
    }
}
