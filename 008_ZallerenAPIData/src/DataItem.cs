namespace Zalleren.APIData;

/// <summary>
/// Base for anything that comes back with an identifier.
/// </summary>
/// <typeparam name="TId">the type of the identifier</typeparam>
public abstract class DataItem<TId> {
    /// <summary>
    /// the identifier to use for a given data instance.
    /// </summary>
    public abstract TId Id {
        // Derived types must supply both accessors, so Id can still be assigned after the instance
        // is built.
        get; set;
    }
}
