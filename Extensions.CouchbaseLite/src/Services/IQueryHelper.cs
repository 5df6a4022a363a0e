using Couchbase.Lite.Query;
using Extensions.CouchbaseLite.Models;

namespace Extensions.CouchbaseLite.Services;

/// <summary>
/// Interface containing the base functionality for query builder parameters touch points that help discovery of
/// the configured datasource and its backing stores
/// </summary>
public interface IQueryHelper {
    /// <summary>
    /// Gets the select results for a custom <see cref="IDataEntityReadOnly"/>
    /// </summary>
    /// <typeparam name="TDataEntityReadOnly">The custom data entity</typeparam>
    /// <param name="propertyNames">The properties the caller reads; the whole document is selected anyway</param>
    /// <returns>The array of select results</returns>
    ISelectResult[] GetSelectResults<TDataEntityReadOnly>(params string[] propertyNames) where TDataEntityReadOnly : IDataEntityReadOnly;

    /// <summary>
    /// Gets the select results for two custom <see cref="IDataEntityReadOnly"/>
    /// </summary>
    /// <typeparam name="TDataEntityReadOnly1">The first custom data entity</typeparam>
    /// <typeparam name="TDataEntityReadOnly2">The second custom data entity</typeparam>
    /// <returns>The array of select results</returns>
    ISelectResult[] GetSelectResults<TDataEntityReadOnly1, TDataEntityReadOnly2>()
        where TDataEntityReadOnly1 : IDataEntityReadOnly
        where TDataEntityReadOnly2 : IDataEntityReadOnly;

    /// <summary>
    /// Gets the select results for three custom <see cref="IDataEntityReadOnly"/>
    /// </summary>
    /// <typeparam name="TDataEntityReadOnly1">The first custom data entity</typeparam>
    /// <typeparam name="TDataEntityReadOnly2">The second custom data entity</typeparam>
    /// <typeparam name="TDataEntityReadOnly3">The third custom data entity</typeparam>
    /// <returns>The array of select results</returns>
    ISelectResult[] GetSelectResults<TDataEntityReadOnly1, TDataEntityReadOnly2, TDataEntityReadOnly3>()
        where TDataEntityReadOnly1 : IDataEntityReadOnly
        where TDataEntityReadOnly2 : IDataEntityReadOnly
        where TDataEntityReadOnly3 : IDataEntityReadOnly;

    /// <summary>
    /// Gets the select results for four custom <see cref="IDataEntityReadOnly"/>
    /// </summary>
    /// <typeparam name="TDataEntityReadOnly1">First custom data entity</typeparam>
    /// <typeparam name="TDataEntityReadOnly2">Second custom data entity</typeparam>
    /// <typeparam name="TDataEntityReadOnly3">Third custom data entity</typeparam>
    /// <typeparam name="TDataEntityReadOnly4">Fourth custom data entity</typeparam>
    /// <returns>The array of select results</returns>
    ISelectResult[] GetSelectResults<TDataEntityReadOnly1, TDataEntityReadOnly2, TDataEntityReadOnly3, TDataEntityReadOnly4>()
        where TDataEntityReadOnly1 : IDataEntityReadOnly
        where TDataEntityReadOnly2 : IDataEntityReadOnly
        where TDataEntityReadOnly3 : IDataEntityReadOnly
        where TDataEntityReadOnly4 : IDataEntityReadOnly;


    /// <summary>
    /// Gets the data source for custom data entity
    /// </summary>
    /// <typeparam name="TDataEntityReadOnly">The custom data entity</typeparam>
    /// <returns>The <see cref="IDataSourceAs"/> center instance</returns>
    IDataSourceAs GetDataSource<TDataEntityReadOnly>() where TDataEntityReadOnly : IDataEntityReadOnly;

    /// <summary>
    /// Gets the property expression for custom data entity collection
    /// </summary>
    /// <typeparam name="TDataEntityReadOnly">The custom data entity</typeparam>
    /// <param name="propertyName">The camel cased name of the property</param>
    /// <returns>The <see cref="IExpression"/> center instance</returns>
    IExpression GetPropertyExpression<TDataEntityReadOnly>(string propertyName)
        where TDataEntityReadOnly : IDataEntityReadOnly;

    /// <summary>
    /// Gets the property expression for the metaId on collection of any data entity
    /// </summary>
    /// <typeparam name="TDataEntityReadOnly">A data entity of custom type</typeparam>
    /// <returns>The <see cref="IExpression"/> center instance</returns>
    IExpression GetMetaIdExpression<TDataEntityReadOnly>() where TDataEntityReadOnly : IDataEntityReadOnly;

    /// <summary>
    /// Gets the property expression meta alias for the metaId on collection of any data entity
    /// </summary>
    /// <typeparam name="TDataEntityReadOnly">A data entity of custom type</typeparam>
    /// <returns>The <see cref="IPropertyExpression"/> center instance</returns>
    IPropertyExpression GetMetaIdAliasPropertyExpression<TDataEntityReadOnly>() where TDataEntityReadOnly : IDataEntityReadOnly;

    /// <summary>
    /// Gets the string constant meta alias for the metaId on collection of any data entity
    /// </summary>
    /// <typeparam name="TDataEntityReadOnly">A data entity of custom type</typeparam>
    /// <returns>The string alias name</returns>
    string GetMetaIdAlias<TDataEntityReadOnly>() where TDataEntityReadOnly : IDataEntityReadOnly;

    /// <summary>
    /// Gets the property expression for Soft Delete sqlite Like expression of any collection with the included support for the metadata property marking a record as deleted
    /// </summary>
    /// <typeparam name="TDataEntityReadOnly">A data entity of custom type</typeparam>
    /// <returns>The <see cref="IExpression"/> center instance</returns>
    IExpression GetIsNotDeletedExpression<TDataEntityReadOnly>(bool isDeleted = false)
        where TDataEntityReadOnly : IDataEntityReadOnly;

    /// <summary>
    /// Gets the select result aliased "{Name}Exists" that is true when the custom data entity's
    /// collection contributed a document to the row, e.g. after a left outer join and a group by
    /// </summary>
    /// <typeparam name="TDataEntityReadOnly">A data entity of custom type</typeparam>
    /// <returns>The <see cref="ISelectResult"/> center instance</returns>
    ISelectResult GetExistsSelectResult<TDataEntityReadOnly>() where TDataEntityReadOnly : IDataEntityReadOnly;
}
