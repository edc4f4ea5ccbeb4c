/*
 * Generic asynchronous store contract to add, update, delete and fetch items of one type by string
 * id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace WelteNor.Services
{
    public interface IDataStore<T>
    {
        /// <summary>
        /// Add, update and delete report their outcome as a bool.
        /// </summary>
        Task<bool> AddItemAsync(T item);
        Task<bool> UpdateItemAsync(T item);
        Task<bool> DeleteItemAsync(string id);
        Task<T> GetItemAsync(string id);
        Task<IEnumerable<T>> GetItemsAsync(bool forceRefresh = false);
    }
}
