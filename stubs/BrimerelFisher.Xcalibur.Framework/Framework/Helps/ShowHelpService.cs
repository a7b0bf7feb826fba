// Stand-in for the help service of the framework (not available here); see README.md.
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using BrimerelFisher.UXLibrary.Common.Logging;

namespace BrimerelFisher.Xcalibur.Framework.UI.Helps
{
    /// <summary>
    /// The help topics of the home page: page names inside the help file.
    /// </summary>
    public static class ApplicationHelpTopics
    {
        public const string HelpContext_HomePageHelp = "HomePage.htm";
        public const string HelpContext_HowToUseHelp = "HowToUseHelp.htm";
        public const string HelpContext_Glossary = "Glossary.htm";
        public const string HelpContext_SequenceSetupViewHelp = "SequenceSetupView.htm";
        public const string HelpContext_RealTimePlotViewHelp = "RealTimePlotView.htm";
        public const string HelpContext_AutoMSViewHelp = "AutoMSView.htm";
        public const string HelpContext_RunSequence = "RunSequence.htm";
        public const string HelpContext_ChangeInstruments = "ChangeInstruments.htm";
        public const string HelpContext_BatchReprocess = "BatchReprocess.htm";
        public const string HelpContext_UserLabels = "UserLabels.htm";
        public const string HelpContext_TraySelectionDialog = "TraySelectionDialog.htm";
    }

    /// <summary>
    /// Opens the compiled help file (<see cref="HelpFile"/>) with the Windows help viewer, at a
    /// topic or at its start page, and remembers the last request. A viewer that cannot be started
    /// is logged.
    /// </summary>
    [Export(typeof(IShowHelpService))]
    public class ShowHelpService : IShowHelpService
    {
        private readonly ILogger _logger;

        /// <summary>
        /// Creates the service; failures to open the help are written to <paramref name="logger"/>.
        /// </summary>
        [ImportingConstructor]
        public ShowHelpService([Import(AllowDefault = true)] ILogger logger)
        {
            _logger = logger;
            HelpFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Help", "HomePage.chm");
        }

        /// <summary>
        /// The help file; by default Help\HomePage.chm next to the program.
        /// </summary>
        public string HelpFile { get; set; }

        /// <summary>
        /// The topic of the last request, or null when the last request opened the start page.
        /// </summary>
        public string LastTopic { get; private set; }

        /// <summary>
        /// The help viewer arguments of the last request, or null before the first one.
        /// </summary>
        public string LastRequest { get; private set; }

        /// <inheritdoc />
        public void ShowHelpByTopic(string topic) => Open(topic);

        /// <inheritdoc />
        public void ShowHelpFile() => Open(null);

        private void Open(string topic)
        {
            LastTopic = topic;
            LastRequest = string.IsNullOrEmpty(topic)
                ? $"\"{HelpFile}\""
                : $"\"mk:@MSITStore:{HelpFile}::/{topic}\"";
            try
            {
                Process.Start(new ProcessStartInfo("hh.exe", LastRequest) { UseShellExecute = true });
            }
            catch (Exception e)
            {
                _logger?.LogError($"Cannot open the help {LastRequest}", e);
            }
        }
    }
}
