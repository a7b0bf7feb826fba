// Stand-in for the window and dialog contracts of the UX library (not available here); see README.md.
using System;
using System.ComponentModel.Composition;
using System.Windows;

namespace BrimerelFisher.UXLibrary.Common.Services
{
    /// <summary>
    /// A view model shown in a dialog window; it asks the window to close through
    /// <see cref="CloseWindowRequested"/>.
    /// </summary>
    public interface IWindowViewModel
    {
        /// <summary>
        /// The window title.
        /// </summary>
        string Title { get; }

        /// <summary>
        /// False keeps the window open when the user tries to close it.
        /// </summary>
        bool IsCloseAllowed { get; }

        /// <summary>
        /// Raised to close the window with the dialog result in the arguments.
        /// </summary>
        event EventHandler<CloseWindowRequestedEventArgs> CloseWindowRequested;
    }

    /// <summary>
    /// Arguments of <see cref="IWindowViewModel.CloseWindowRequested"/>.
    /// </summary>
    public class CloseWindowRequestedEventArgs : EventArgs
    {
        /// <summary>
        /// Creates arguments carrying the dialog result (true: OK, false: cancel).
        /// </summary>
        public CloseWindowRequestedEventArgs(bool? dialogResult)
        {
            DialogResult = dialogResult;
        }

        /// <summary>
        /// The result the dialog closes with.
        /// </summary>
        public bool? DialogResult { get; }
    }

    /// <summary>
    /// How a dialog window looks and behaves. The WPF-typed properties are stored as numbers, so an
    /// instance can be created where WPF is missing (e.g. under Mono); it is marked as no MEF part
    /// so that MEF does not read those properties when it scans the assembly.
    /// </summary>
    [PartNotDiscoverable]
    public class WindowOptions
    {
        private int _windowStyle = (int)WindowStyle.SingleBorderWindow;
        private int _sizeToContent = (int)SizeToContent.WidthAndHeight;

        /// <summary>
        /// True lets the user resize the window.
        /// </summary>
        public bool IsUserSizable { get; set; }

        /// <summary>
        /// True lets the user close the window with its close button.
        /// </summary>
        public bool IsUserClosable { get; set; } = true;

        /// <summary>
        /// True limits the window size to the minimum and maximum size of its content.
        /// </summary>
        public bool IsConstrainedToContentMinMax { get; set; }

        /// <summary>
        /// The name of the window (WPF's <c>Window.Name</c>), e.g. to find it among the open windows.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The window's border style; a single border by default.
        /// </summary>
        public WindowStyle WindowStyle
        {
            get => (WindowStyle)_windowStyle;
            set => _windowStyle = (int)value;
        }

        /// <summary>
        /// How the window sizes itself to its content; width and height by default.
        /// </summary>
        public SizeToContent SizeToContent
        {
            get => (SizeToContent)_sizeToContent;
            set => _sizeToContent = (int)value;
        }
    }

    /// <summary>
    /// Settings shared by the file open and file save dialogs.
    /// </summary>
    public abstract class FileDialogOptions
    {
        /// <summary>
        /// The dialog title.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// The file type filter, e.g. <c>"Sequence files (.sld)|*.sld"</c>.
        /// </summary>
        public string Filter { get; set; }

        /// <summary>
        /// The extension added to names typed without one.
        /// </summary>
        public string DefaultExtension { get; set; }

        /// <summary>
        /// The folder the dialog starts in.
        /// </summary>
        public string InitialDirectory { get; set; }

        /// <summary>
        /// The file name the dialog starts with.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// True warns when the chosen folder does not exist.
        /// </summary>
        public bool CheckPathExists { get; set; }

        /// <summary>
        /// True adds <see cref="DefaultExtension"/> to names typed without an extension.
        /// </summary>
        public bool AddExtension { get; set; }
    }

    /// <summary>
    /// Settings of the file open dialog.
    /// </summary>
    public class FileOpenDialogOptions : FileDialogOptions
    {
        /// <summary>
        /// True lets the user pick several files.
        /// </summary>
        public bool IsMultipleSelectionAllowed { get; set; }

        /// <summary>
        /// True warns when the chosen file does not exist.
        /// </summary>
        public bool CheckFileExists { get; set; }
    }

    /// <summary>
    /// Settings of the file save dialog.
    /// </summary>
    public class FileSaveDialogOptions : FileDialogOptions
    {
        /// <summary>
        /// True asks before an existing file is chosen.
        /// </summary>
        public bool OverwritePrompt { get; set; }
    }

    /// <summary>
    /// Settings of the folder dialog.
    /// </summary>
    public class SelectDirectoryDialogOptions
    {
        /// <summary>
        /// True shows the button that creates a folder.
        /// </summary>
        public bool IsNewFolderButtonShown { get; set; }
    }

    /// <summary>
    /// Dims the application's content while something else (e.g. an external editor) has the user's attention.
    /// </summary>
    public interface IApplicationDimmerService
    {
        /// <summary>
        /// Dims the content until the returned object is disposed; dimmers can nest.
        /// </summary>
        IDisposable CreateDimmer();
    }
}
