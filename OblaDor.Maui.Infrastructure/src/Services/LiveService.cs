/*
 * Wraps query result sequences in observable collections or subscriptions for the application
 * layer. Each method first converts the results with AsCbLiteCollection. The flat variant wraps
 * that in a CbLiteObservableCollection. The grouped variant builds the same flat collection and
 * hands it, together with the group factory, to CbLiteObservableGroupCollection. The subscription
 * variant registers the handlers and returns the IDisposable it gets back.
 */
using OblaDor.Maui.Application.Events;
using OblaDor.Maui.Application.Interfaces.Collections;
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Infrastructure.Data.Collections;
using OblaDor.Maui.Infrastructure.Extensions;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Infrastructure.Services;

public class LiveService : ILiveService
{
    public IObservableDisposableCollection<TModel> CreateLiveCollection<TDataSerializable, TModel>(
        IEnumerable<TDataSerializable> results,
        ILogger logger,
        Func<TDataSerializable, int, TModel> parser,
        EventHandler<Exception> errorHandler,
        Action? initialResultsLoadedCallback = null,
        TModel? itemToAppend = default)
        where TDataSerializable : class, IDataModelDeserializable
        where TModel : class
    {
        // The parser, error handler, callback and itemToAppend are passed to the collection
        // unchanged.
        var liveCollection = results.AsCbLiteCollection();

        return new CbLiteObservableCollection<TDataSerializable, TModel>(logger,
            liveCollection, parser, errorHandler, initialResultsLoadedCallback,
            itemToAppend);
    }

    public IObservableDisposableGroupCollection<TDataSerializable, TModel, TGroupedList>
        CreateLiveGroupCollection<TDataSerializable, TModel, TGroupedList>(
            IEnumerable<TDataSerializable> results,
            ILogger logger,
            Func<TDataSerializable, int, TModel> parser,
            Func<TModel, int, TGroupedList> getGroupModel,
            EventHandler<Exception> errorHandler,
            Action? initialResultsLoadedCallback = null)
        where TDataSerializable : class, IDataModelDeserializable
        where TModel : class, IGroupable
        where TGroupedList : class, IGroupedList<TModel>
    {
        var liveCollection = results.AsCbLiteCollection();

        // Unlike in CreateLiveCollection, itemToAppend is not passed here, so the inner collection
        // gets no item to append.
        var getNewSectionModel = new CbLiteObservableCollection<TDataSerializable, TModel>(logger,
            liveCollection, parser, errorHandler, initialResultsLoadedCallback);

        return new CbLiteObservableGroupCollection<TDataSerializable, TModel, TGroupedList>(getNewSectionModel,
            getGroupModel);
    }

    public IDisposable SubscribeToQueryResultsChanges<TDataSerializable>(IEnumerable<TDataSerializable> results,
        EventHandler<QueryResultChangedEventArgs<TDataSerializable>> handlerToRunInBackgroundThread,
        EventHandler<Exception> errorHandler)
        where TDataSerializable : class, IDataModelDeserializable
    {
        var liveCollection = results.AsCbLiteCollection();
        // The returned IDisposable comes straight from the live collection, and this service keeps
        // no reference to it.
        return liveCollection.SubscribeForNotifications(handlerToRunInBackgroundThread, errorHandler);
    }
}
