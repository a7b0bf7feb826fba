// Stand-in for the logger of the UX library (not available here); see README.md. It writes through
// log4net; where the log goes is set by the program's log4net configuration (its app.config).
using System;
using System.ComponentModel.Composition;
using log4net;

namespace BrimerelFisher.UXLibrary.Common.Logging
{
    /// <summary>
    /// The category of a log message.
    /// </summary>
    public enum LogCategory
    {
        /// <summary>Details for finding faults.</summary>
        Debug,

        /// <summary>Normal events.</summary>
        Information,

        /// <summary>Same as <see cref="Information"/>.</summary>
        Info = Information,

        /// <summary>Something unexpected that the program handled.</summary>
        Warning,

        /// <summary>A failure.</summary>
        Error
    }

    /// <summary>
    /// The program's logger: writes to the log4net logger named "Xcalibur".
    /// </summary>
    [Export(typeof(ILogger))]
    public class Logger : ILogger
    {
        private readonly ILog _log;

        /// <summary>
        /// Creates the logger writing to log4net's "Xcalibur" logger.
        /// </summary>
        public Logger() : this(LogManager.GetLogger("Xcalibur"))
        {
        }

        /// <summary>
        /// Creates a logger writing to the given log4net logger.
        /// </summary>
        public Logger(ILog log)
        {
            _log = log ?? throw new ArgumentNullException(nameof(log));
        }

        /// <inheritdoc />
        public void LogInformation(string message, params object[] args) => _log.Info(Format(message, args));

        /// <inheritdoc />
        public void LogWarning(string message, params object[] args) => _log.Warn(Format(message, args));

        /// <inheritdoc />
        public void LogError(string message, params object[] args) => _log.Error(Format(message, args));

        /// <inheritdoc />
        public void LogError(string message, Exception exception) => _log.Error(message, exception);

        /// <inheritdoc />
        public void LogError(Exception exception) => _log.Error(exception?.Message, exception);

        /// <inheritdoc />
        public void Log(string message, LogCategory category)
        {
            switch (category)
            {
                case LogCategory.Debug:
                    _log.Debug(message);
                    break;
                case LogCategory.Warning:
                    _log.Warn(message);
                    break;
                case LogCategory.Error:
                    _log.Error(message);
                    break;
                default:
                    _log.Info(message);
                    break;
            }
        }

        /// <summary>
        /// Fills the arguments into the message; a message without arguments is written as it is
        /// (it may contain braces).
        /// </summary>
        private static string Format(string message, object[] args) =>
            args == null || args.Length == 0 ? message : string.Format(message, args);
    }
}
