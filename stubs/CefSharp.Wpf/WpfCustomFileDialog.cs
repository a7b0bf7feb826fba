// Stand-in for the WpfCustomFileDialog library (not available here); see README.md. A plain
// stand-in: the dialogs show the standard WPF file dialogs; the add-on control named by the type
// argument is not shown. It lives in this assembly because the dialogs derive from a WPF type.
using System;
using Microsoft.Win32;

namespace WpfCustomFileDialog
{
    /// <summary>
    /// Where the add-on control sits next to the file dialog.
    /// </summary>
    public enum AddonWindowLocation
    {
        Right,
        Bottom,
        BottomRight
    }

    /// <summary>
    /// Settings shared by the file dialogs with an add-on control of type <typeparamref name="T"/>.
    /// </summary>
    public abstract class FileDialogExt<T> : CommonDialog
    {
        /// <summary>
        /// Where the add-on control sits.
        /// </summary>
        public AddonWindowLocation FileDlgStartLocation { get; set; }

        /// <summary>
        /// The file type filter, e.g. <c>"Sequence files (.sld)|*.sld"</c>.
        /// </summary>
        public string Filter { get; set; } = string.Empty;

        /// <summary>
        /// The chosen file (the first one when several were chosen).
        /// </summary>
        public string FileName { get; set; } = string.Empty;

        /// <summary>
        /// All chosen files.
        /// </summary>
        public string[] FileNames { get; protected set; } = new string[0];

        /// <summary>
        /// True warns when the chosen folder does not exist.
        /// </summary>
        public bool CheckPathExists { get; set; } = true;

        /// <summary>
        /// True accepts only valid file names.
        /// </summary>
        public bool ValidateNames { get; set; } = true;

        /// <inheritdoc />
        public override void Reset()
        {
            Filter = string.Empty;
            FileName = string.Empty;
            FileNames = new string[0];
            CheckPathExists = true;
            ValidateNames = true;
        }

        /// <summary>
        /// Shows <paramref name="dialog"/> with this dialog's settings and takes over the chosen files.
        /// </summary>
        protected bool Run(FileDialog dialog)
        {
            dialog.Filter = Filter;
            dialog.FileName = FileName;
            dialog.CheckPathExists = CheckPathExists;
            dialog.ValidateNames = ValidateNames;
            if (dialog.ShowDialog() != true)
            {
                return false;
            }

            FileName = dialog.FileName;
            FileNames = dialog.FileNames;
            return true;
        }
    }

    /// <summary>
    /// The file open dialog.
    /// </summary>
    public class OpenFileDialog<T> : FileDialogExt<T>
    {
        /// <summary>
        /// True lets the user pick several files.
        /// </summary>
        public bool Multiselect { get; set; }

        /// <inheritdoc />
        protected override bool RunDialog(IntPtr hwndOwner) =>
            Run(new Microsoft.Win32.OpenFileDialog { Multiselect = Multiselect });
    }

    /// <summary>
    /// The file save dialog.
    /// </summary>
    public class SaveFileDialog<T> : FileDialogExt<T>
    {
        /// <inheritdoc />
        protected override bool RunDialog(IntPtr hwndOwner) => Run(new Microsoft.Win32.SaveFileDialog());
    }
}
