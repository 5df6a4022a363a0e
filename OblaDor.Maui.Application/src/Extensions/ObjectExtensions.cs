/*
 * Casts an object to a requested type, throwing ArgumentException with the type's full name when
 * the type does not match.
 */
using System;
using OblaDor.Maui.Core.Extensions;

namespace OblaDor.Maui.Application.Extensions;

public static class ObjectExtensions
{
	public static T EnsureType<T>(this object obj)
	{
		// A null object also fails this pattern, so it throws.
		if (obj is not T returnObject)
			throw new ArgumentException($"{nameof(obj)} must be of type: {typeof(T).ToFullName()}");

		return returnObject;
	}
}
