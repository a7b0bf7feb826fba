// Part of the dialog service stand-ins (see README.md).
using System.ComponentModel.Composition;
using BrimerelFisher.UXLibrary.Common.Services;

namespace BrimerelFisher.Xcalibur.Framework.UI.Dialog
{
    /// <summary>
    /// Exports the services whose signatures WPF types force (<see cref="MessageBoxService"/>,
    /// <see cref="FileSystemDialogService"/>). Their classes cannot be loaded under Mono; exporting
    /// them through properties keeps them from being loaded until they are imported, so MEF can
    /// still compose the other parts of this assembly there.
    /// </summary>
    public class WpfServiceExports
    {
        private IMessageBoxService _messageBoxService;
        private IFileSystemDialogService _fileSystemDialogService;

        /// <summary>
        /// The message box service, created on first use.
        /// </summary>
        [Export(typeof(IMessageBoxService))]
        public IMessageBoxService MessageBoxService => _messageBoxService ?? (_messageBoxService = CreateMessageBoxService());

        /// <summary>
        /// The file dialog service, created on first use.
        /// </summary>
        [Export(typeof(IFileSystemDialogService))]
        public IFileSystemDialogService FileSystemDialogService =>
            _fileSystemDialogService ?? (_fileSystemDialogService = CreateFileSystemDialogService());

        private static IMessageBoxService CreateMessageBoxService() => new MessageBoxService();

        private static IFileSystemDialogService CreateFileSystemDialogService() => new FileSystemDialogService();
    }
}
