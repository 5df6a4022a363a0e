using Couchbase.Lite.Query;
using Extensions.CouchbaseLite.Models;

namespace Extensions.CouchbaseLite.Services;

/// <summary>
/// Builds query parts for entity collections using the alias and collection names from the data
/// manager's metadata.
/// </summary>
public class QueryHelper : IQueryHelper
{
    private readonly DataManager _dataManager;

    internal QueryHelper(DataManager dataManager) => _dataManager = dataManager;

    /// <summary>
    /// Gives the metadata columns under their aliases followed by the whole document, all qualified
    /// by the collection name so joined collections do not clash. The whole document is selected
    /// even when property names are given, because the entity is deserialized from it.
    /// </summary>
    public ISelectResult[] GetSelectResults<TDataEntityReadOnly>(params string[] propertyNames) where TDataEntityReadOnly : IDataEntityReadOnly
    {
        var metadata = _dataManager.GetCollectionMetadata<TDataEntityReadOnly>();
        List<ISelectResult> commonSelectResults = [                
                    SelectResult.Expression(Meta.ID.From(metadata.Name)).As(metadata.IdAlias),
                    SelectResult.Expression(Meta.Expiration.From(metadata.Name)).As(metadata.ExpirationAlias),
                    SelectResult.Expression(Meta.Sequence.From(metadata.Name)).As(metadata.SequenceAlias),
                    SelectResult.Expression(Meta.IsDeleted.From(metadata.Name)).As(metadata.IsDeletedAlias),
                    SelectResult.Expression(Meta.RevisionID.From(metadata.Name)).As(metadata.RevisionIdAlias),
                    SelectResult.All().From(metadata.Name)
                ];
        return commonSelectResults.ToArray();
    }

    /// <summary>
    /// Concatenates per-type results in type order; aliases that two types share will appear twice.
    /// </summary>
    public ISelectResult[] GetSelectResults<TDataEntityReadOnly1, TDataEntityReadOnly2>()
        where TDataEntityReadOnly1 : IDataEntityReadOnly
        where TDataEntityReadOnly2 : IDataEntityReadOnly
    {
        var selectResults = new List<ISelectResult>();
        selectResults.AddRange(GetSelectResults<TDataEntityReadOnly1>());
        selectResults.AddRange(GetSelectResults<TDataEntityReadOnly2>());
        return selectResults.ToArray();
    }

        public ISelectResult[] GetSelectResults<TDataEntityReadOnly1, TDataEntityReadOnly2, TDataEntityReadOnly3>()
        where TDataEntityReadOnly1 : IDataEntityReadOnly
        where TDataEntityReadOnly2 : IDataEntityReadOnly
        where TDataEntityReadOnly3 : IDataEntityReadOnly
    {
        var selectResults = new List<ISelectResult>();
        selectResults.AddRange(GetSelectResults<TDataEntityReadOnly1>());
        selectResults.AddRange(GetSelectResults<TDataEntityReadOnly2>());
        selectResults.AddRange(GetSelectResults<TDataEntityReadOnly3>());
        return selectResults.ToArray();
    }

        public ISelectResult[] GetSelectResults<TDataEntityReadOnly1, TDataEntityReadOnly2, TDataEntityReadOnly3, TDataEntityReadOnly4>()
        where TDataEntityReadOnly1 : IDataEntityReadOnly
        where TDataEntityReadOnly2 : IDataEntityReadOnly
        where TDataEntityReadOnly3 : IDataEntityReadOnly
        where TDataEntityReadOnly4 : IDataEntityReadOnly
    {
        var selectResults = new List<ISelectResult>();
        selectResults.AddRange(GetSelectResults<TDataEntityReadOnly1>());
        selectResults.AddRange(GetSelectResults<TDataEntityReadOnly2>());
        selectResults.AddRange(GetSelectResults<TDataEntityReadOnly3>());
        selectResults.AddRange(GetSelectResults<TDataEntityReadOnly4>());
        return selectResults.ToArray();
    }

    public IDataSourceAs GetDataSource<TDataEntityReadOnly>() where TDataEntityReadOnly : IDataEntityReadOnly
        => DataSource.Collection(_dataManager.GetCollection<TDataEntityReadOnly>(out _));

    public IExpression GetPropertyExpression<TDataEntityReadOnly>(string propertyName) where TDataEntityReadOnly : IDataEntityReadOnly
    {
        var metadata = _dataManager.GetCollectionMetadata<TDataEntityReadOnly>();
        return Expression.Property(propertyName).From(metadata.Name);       // Expression.Property("name").From("_")
    }

    public IExpression GetMetaIdExpression<TDataEntityReadOnly>() where TDataEntityReadOnly : IDataEntityReadOnly
    {
        var collection = _dataManager.GetCollection<TDataEntityReadOnly>(out var metadata);
        return Meta.ID.From(collection.Name);                               // Meta.ID.From("_")
    }

    public IPropertyExpression GetMetaIdAliasPropertyExpression<TDataEntityReadOnly>() where TDataEntityReadOnly : IDataEntityReadOnly
    {
        var metadata = _dataManager.GetCollectionMetadata<TDataEntityReadOnly>();
        return Expression.Property(metadata.IdAlias);                       // Expression.Property("metaId")
    }

    public string GetMetaIdAlias<TDataEntityReadOnly>() where TDataEntityReadOnly : IDataEntityReadOnly
    {
        var metadata = _dataManager.GetCollectionMetadata<TDataEntityReadOnly>();
        return metadata.IdAlias;
    }

    /// <summary>
    /// With isDeleted every document matches; otherwise a document counts as not deleted when
    /// its deletedOn property has no value, independent of the metadata deleted flag.
    /// </summary>
    public IExpression GetIsNotDeletedExpression<TDataEntityReadOnly>(bool isDeleted = false) where TDataEntityReadOnly : IDataEntityReadOnly
    {
        if (isDeleted)
        {
            return Expression.Value(true);    // returns true for all documents
        }
        return GetPropertyExpression<TDataEntityReadOnly>("deletedOn").IsNotValued(); // returns true for those documents that are not deleted
    }

    /// <summary>
    /// The meta id is valued only when the collection's document is in the row; a left outer join
    /// without a match leaves it missing, and within a group every row agrees on it.
    /// </summary>
    public ISelectResult GetExistsSelectResult<TDataEntityReadOnly>() where TDataEntityReadOnly : IDataEntityReadOnly
    {
        var metadata = _dataManager.GetCollectionMetadata<TDataEntityReadOnly>();
        return SelectResult.Expression(Meta.ID.From(metadata.Name).IsValued()).As(metadata.ExistsAlias);
    }
}
