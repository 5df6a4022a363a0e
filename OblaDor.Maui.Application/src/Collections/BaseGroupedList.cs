/*
 * A list of IGroupable items whose AddMember accepts an item only when its group hash code equals
 * the list's own, so each instance gathers one group.
 */
using System;
using System.Collections.Generic;
using OblaDor.Maui.Application.Interfaces.Collections;

namespace OblaDor.Maui.Application.Collections;

// ReSharper disable once RedundantExtendsListEntry
public abstract class BaseGroupedList<T> : List<T>, IGroupedList<T>
    where T : IGroupable
{
    /// <summary>
    /// Subclasses supply the group key that every member added through AddMember must match.
    /// </summary>
    public abstract int GetGroupHashCode();

    public bool CanAddAsMember(T model) => model.GetGroupHashCode() == GetGroupHashCode();

    public void AddMember(T model)
    {
        // A mismatched item throws rather than being skipped silently.
        if (!CanAddAsMember(model))
            throw new InvalidOperationException("Attempt to add an item that doesn't belong to this group.");
        
        Add(model);
    }
}
