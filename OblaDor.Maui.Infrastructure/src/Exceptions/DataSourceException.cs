/*
 * Exception used when a data source operation cannot complete as expected.
 */
namespace OblaDor.Maui.Infrastructure.Exceptions
{
    public class DataSourceException : Exception
    {
        public DataSourceException(string message) : base(message)
        {
        }
    }
}
