/*
 * Walks an exception and its InnerException chain, writing one line per level with the depth, type
 * name, message and stack trace, each followed by a blank line.
 */
using System.Text;

namespace OblaDor.Maui.Core.Extensions
{
    public static class ExceptionExtensions
    {
        public static string ToDebugString(this Exception exception)
        {
            StringBuilder stringBuilder = new StringBuilder();

            Exception? workingException = exception;

            int level = 0;

            while (workingException != null)
            {
                stringBuilder.AppendLine($"LEVEL: {level} {workingException.GetType().ToFullName()}: {workingException.Message} {workingException.StackTrace}");
                stringBuilder.AppendLine();
                workingException = workingException.InnerException;
                // The outermost exception is level 0, its inner exception is level 1, and so on
                // until InnerException is null.
                level++;
            }

            return stringBuilder.ToString();
        }
    }
}
