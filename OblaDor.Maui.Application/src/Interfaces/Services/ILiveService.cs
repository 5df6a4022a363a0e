/*
 * Turns query results of deserializable data models into observable, disposable collections,
 * either flat or grouped, or into a plain change subscription. Callers supply a parser for each
 * model and an error handler, and may add a callback for when the initial results have loaded.
 * Each call returns something disposable that callers must dispose.
 */
using OblaDor.Maui.Application.Events;
using OblaDor.Maui.Application.Interfaces.Collections;
using OblaDor.Maui.Application.Interfaces.Data;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Application.Interfaces.Services;

public interface ILiveService
{
    /// <summary>
    /// The parser maps a data model and an int to a model. itemToAppend and the loaded callback are
    /// optional and default to null.
    /// </summary>
    IObservableDisposableCollection<TModel> CreateLiveCollection<TDataSerializable, TModel>(
        IEnumerable<TDataSerializable> results,
        ILogger logger,
        Func<TDataSerializable, int, TModel> parser,
        EventHandler<Exception> errorHandler,
        Action? initialResultsLoadedCallback = null,
        TModel? itemToAppend = null)
        where TDataSerializable : class, IDataModelDeserializable
        where TModel : class;

    /// <summary>
    /// Adds getGroupModel, which maps a model and an int to its grouped list. There is no
    /// itemToAppend parameter here.
    /// </summary>
    IObservableDisposableGroupCollection<TDataSerializable, TModel, TGroupedList> CreateLiveGroupCollection<TDataSerializable, TModel, TGroupedList>(
        IEnumerable<TDataSerializable> results,
        ILogger logger,
        Func<TDataSerializable, int, TModel> parser,
        Func<TModel, int, TGroupedList> getGroupModel,
        EventHandler<Exception> errorHandler,
        Action? initialResultsLoadedCallback = null)
        where TDataSerializable : class, IDataModelDeserializable
        where TModel : class, IGroupable
        where TGroupedList : class, IGroupedList<TModel>;

    /// <summary>
    /// Returns an IDisposable instead of a collection. Changes arrive as
    /// QueryResultChangedEventArgs of the same data model type.
    /// </summary>
    IDisposable SubscribeToQueryResultsChanges<TDataSerializable>(
        IEnumerable<TDataSerializable> results,
        EventHandler<QueryResultChangedEventArgs<TDataSerializable>> handlerToRunInBackgroundThread,
        EventHandler<Exception> errorHandler)
        where TDataSerializable : class, IDataModelDeserializable;
}
