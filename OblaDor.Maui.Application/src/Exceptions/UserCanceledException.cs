/*
 * An Exception subclass whose only added code is two constructors.
 */
using System;

namespace OblaDor.Maui.Application.Exceptions;

public class UserCanceledException : Exception
{
    /// <summary>
    /// The empty constructor sets no message; the other passes both arguments to Exception.
    /// </summary>
    public UserCanceledException(){} public UserCanceledException(string message, System.Exception innerException) : base(message, innerException) {}
}
