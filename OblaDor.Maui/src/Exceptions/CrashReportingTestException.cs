/*
 * Exception with no message argument and no added members.
 */
namespace OblaDor.Maui.Exceptions;

public class CrashReportingTestException : Exception
{
    public CrashReportingTestException() { }
}
