using System.Collections.Generic;
using System.Threading.Tasks;

namespace Zalleren.APIData;

/// <summary>
/// Reads items of one type by identifier or all at once.
/// </summary>
/// <typeparam name="T">the item type</typeparam>
/// <typeparam name="TId">the type of the item's identifier</typeparam>
public interface IQueryDataService<T, TId>
{
    Task<T> GetByIdAsync(TId id);

    Task<IEnumerable<T>> GetAllAsync();
}

/// <summary>
/// Adds an item and returns it as stored.
/// </summary>
public interface ICreateDataService<T, TId>
{
    Task<T> AddAsync(T item);
}

/// <summary>
/// Removes the item with the given identifier.
/// </summary>
public interface IRemoveDataService<T, TId>
{
    Task RemoveAsync(TId id);
}

/// <summary>
/// Replaces the item with the given identifier.
/// </summary>
public interface IUpdateDataService<T, TId>
{
    Task UpdateAsync(TId id, T item);
}
