// Stand-in for the file dialog service of the UX library (not available here); see README.md.
// WPF-bound: its methods take a WPF window as owner, so it cannot be loaded under Mono. The dialogs
// are shown on the UI thread, whichever thread asks for them.
using System;
using System.ComponentModel.Composition;
using System.Windows;
using Microsoft.Win32;
using BrimerelFisher.UXLibrary.Common.Services;
using Forms = System.Windows.Forms;

namespace BrimerelFisher.Xcalibur.Framework.UI.Dialog
{
    /// <summary>
    /// Shows the Windows file open and save dialogs and the folder browser on the UI thread.
    /// Exported through <see cref="WpfServiceExports"/>.
    /// </summary>
    [PartNotDiscoverable]
    public class FileSystemDialogService : IFileSystemDialogService
    {
        /// <inheritdoc />
        public string[] ShowFileOpenDialog(Window owner, FileOpenDialogOptions options) => OnUiThread(() =>
        {
            var dialog = new OpenFileDialog
            {
                Multiselect = options.IsMultipleSelectionAllowed,
                CheckFileExists = options.CheckFileExists
            };
            Apply(dialog, options);
            return dialog.ShowDialog(owner ?? MainWindow()) == true ? dialog.FileNames : new string[0];
        });

        /// <inheritdoc />
        public string ShowFileSaveDialog(Window owner, FileSaveDialogOptions options) => OnUiThread(() =>
        {
            var dialog = new SaveFileDialog { OverwritePrompt = options.OverwritePrompt };
            Apply(dialog, options);
            return dialog.ShowDialog(owner ?? MainWindow()) == true ? dialog.FileName : null;
        });

        /// <inheritdoc />
        public string ShowSelectDirectoryDialog(Window owner, SelectDirectoryDialogOptions options) => OnUiThread(() =>
        {
            using (var dialog = new Forms.FolderBrowserDialog { ShowNewFolderButton = options?.IsNewFolderButtonShown ?? false })
            {
                return dialog.ShowDialog() == Forms.DialogResult.OK ? dialog.SelectedPath : null;
            }
        });

        /// <summary>
        /// Shows a dialog on the UI thread, which WPF requires, whichever thread asks for it.
        /// </summary>
        private static T OnUiThread<T>(Func<T> show)
        {
            var dispatcher = Application.Current?.Dispatcher;
            return dispatcher == null || dispatcher.CheckAccess() ? show() : dispatcher.Invoke(show);
        }

        private static void Apply(FileDialog dialog, FileDialogOptions options)
        {
            dialog.Title = options.Title ?? string.Empty;
            dialog.Filter = options.Filter ?? string.Empty;
            dialog.DefaultExt = options.DefaultExtension?.TrimStart('*') ?? string.Empty;
            dialog.InitialDirectory = options.InitialDirectory ?? string.Empty;
            dialog.FileName = options.FileName ?? string.Empty;
            dialog.CheckPathExists = options.CheckPathExists;
            dialog.AddExtension = options.AddExtension;
        }

        private static Window MainWindow()
        {
            var window = Application.Current?.MainWindow;
            return window != null && window.IsVisible ? window : null;
        }
    }
}
