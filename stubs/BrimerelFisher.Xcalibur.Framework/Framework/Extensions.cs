// Stand-in for the extension methods of the framework (not available here); see README.md.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace BrimerelFisher.Xcalibur.Framework.Extensions
{
    /// <summary>
    /// Texts of exceptions for the log.
    /// </summary>
    public static class ExceptionExtensions
    {
        /// <summary>
        /// The type, message and stack trace of the exception and of each inner exception, outermost first.
        /// </summary>
        public static string ToMessageAndCompleteStacktrace(this Exception exception)
        {
            var text = new StringBuilder();
            for (var current = exception; current != null; current = current.InnerException)
            {
                if (current != exception)
                {
                    text.AppendLine("---> Inner exception:");
                }

                text.AppendLine($"{current.GetType().FullName}: {current.Message}");
                if (!string.IsNullOrEmpty(current.StackTrace))
                {
                    text.AppendLine(current.StackTrace);
                }
            }

            return text.ToString();
        }

        /// <summary>
        /// The messages of all exceptions inside the aggregate (flattened), one per line.
        /// </summary>
        public static string ToFlatten(this AggregateException exception) =>
            string.Join(Environment.NewLine, exception.Flatten().InnerExceptions.Select(e => e.Message));
    }

    /// <summary>
    /// Helpers for collections.
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// Adds the items one by one, in order.
        /// </summary>
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}
