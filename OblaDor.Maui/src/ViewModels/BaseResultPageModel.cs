/*
 * Base for pages that return a value of type T: Shell navigation passes a starting value and a
 * callback as query parameters, which fill the generated observable properties InitialValue,
 * Result and ResultAction.
 */
#region

using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Interfaces;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;
using System;
using System.Collections.Generic;

#endregion

namespace OblaDor.Maui.ViewModels;

public abstract partial class BaseResultPageModel<T> : BasePageModel, IQueryAttributable
{
    protected BaseResultPageModel(ILogger logger, IDataSourceManager dataSourceManager,
        IAlertService alertService) : base(logger, dataSourceManager, alertService)
    {
    }

    #region Events

    [ObservableProperty] private T _initialValue;
    [ObservableProperty] private T _result;
    [ObservableProperty] private Action<T> _resultAction;

    public virtual void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // An entry whose value is not a T, null included, is skipped and leaves the properties
        // unchanged.
        if (query.TryGetValue("InitialValue", out var initialValue))
            if (initialValue is T @object)
            {
                InitialValue = @object;
                // Result starts equal to the initial value, so it holds a value before any change.
                Result = InitialValue;
            }

        if (query.TryGetValue("ResultAction", out var action))
        {
            if (action is Action<T> resultAction) ResultAction = resultAction;
        }
    }

    #endregion
}
