namespace Extensions.CouchbaseLite.Models;

/// <summary>
/// A stored data entity.
/// </summary>
public interface IDataEntity : IDataEntityReadOnly {
}
