/*
 * Filled in by event handlers so the code that raised the event can read back the chosen folder or
 * paths.
 */
using System;

namespace BrimerelFisher.Xcalibur.HomePage.Services.XcalService
{
    public class SaveLocationFolderArgs : EventArgs
    {
        public string FolderName { get; set; }

        public string FullPath { get; set; }

        public string[] FullPathArray { get; set; }
    }
}
