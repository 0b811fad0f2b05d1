// Replacement for the Blazored.SessionStorage package, which no registry here serves:
// only the members this program calls, kept in the browser's sessionStorage.
namespace Blazored.SessionStorage
{
    public interface ISessionStorageService
    {
        ValueTask<string> GetItemAsStringAsync(string key);

        ValueTask SetItemAsStringAsync(string key, string data);

        ValueTask RemoveItemAsync(string key);
    }
}
