/*
 * Exception type for a navigation route that is rejected; it carries only a message.
 */
using System;

namespace OblaDor.Maui.Application.Common;

public class InvalidNavigationRouteException : Exception
{
	public InvalidNavigationRouteException(string message) : base(message)
	{
	}
}
