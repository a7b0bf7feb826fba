// Stand-in for the event arguments of the sequence grid editor (not available here); see README.md.
using System;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.UXLibrary.Common.Services;

namespace BrimerelFisher.Xcalibur.Sequence.ViewModels
{
    /// <summary>
    /// An edit of the grid was undone.
    /// </summary>
    public class UndoMessage : EventArgs
    {
        /// <summary>
        /// Creates the message.
        /// </summary>
        public UndoMessage(string message, string comment)
        {
            Message = message;
            Comment = comment;
        }

        /// <summary>
        /// What was undone, e.g. for the audit trail's event name.
        /// </summary>
        public string Message { get; }

        /// <summary>
        /// The details of the undone edit.
        /// </summary>
        public string Comment { get; }
    }

    /// <summary>
    /// The editor asks the user to choose a file; the handler sets <see cref="FileName"/>.
    /// </summary>
    public class RequestUserProvidesFileArgs : EventArgs
    {
        /// <summary>
        /// Creates the request.
        /// </summary>
        public RequestUserProvidesFileArgs(FileOpenDialogOptions options)
        {
            Options = options;
        }

        public FileOpenDialogOptions Options { get; }

        /// <summary>
        /// The chosen file; null when the user chose none.
        /// </summary>
        public string FileName { get; set; }
    }

    /// <summary>
    /// The editor asks the user to choose a folder; the handler sets <see cref="FolderName"/>.
    /// </summary>
    public class RequestUserProvidesFolderArgs : EventArgs
    {
        /// <summary>
        /// Creates the request.
        /// </summary>
        public RequestUserProvidesFolderArgs(SelectDirectoryDialogOptions options)
        {
            Options = options;
        }

        public SelectDirectoryDialogOptions Options { get; }

        /// <summary>
        /// The chosen folder; null when the user chose none.
        /// </summary>
        public string FolderName { get; set; }
    }
}
