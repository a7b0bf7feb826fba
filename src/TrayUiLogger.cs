/*
 * Routes messages to one log4net logger named "TrayUiLogger", shared by all instances, mapping
 * each LogCategory to the matching log4net level.
 */
using log4net;
using BrimerelFisher.UXLibrary.Common.Logging;

public class TrayUiLogger
{
    private static readonly ILog Logger = log4net.LogManager.GetLogger("TrayUiLogger");

    public void Log(string message, LogCategory category)
    {
        // A category without a case below is not logged at all.
        switch (category)
        {
            case LogCategory.Debug:
                Logger.Debug(message);
                break;
            case LogCategory.Error:
                Logger.Error(message);
                break;
            case LogCategory.Information:
                Logger.Info(message);
                break;
            case LogCategory.Warning:
                Logger.Warn(message);
                break;
        }
    }
}
