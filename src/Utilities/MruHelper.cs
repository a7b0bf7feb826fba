using System;
using System.Collections.Generic;
using System.Linq;
using BrimerelFisher.Xcalibur.HomePage.Constants;
using Microsoft.Win32;

namespace BrimerelFisher.Xcalibur.HomePage.Utilities
{
    /// <summary>
    /// The list of recently used files, most recent first, kept in a key of the current user's
    /// registry as the string values "File1", "File2", ...
    /// </summary>
    internal class MruHelper
    {
        private const int MaxFiles = SequenceConstants.MaximumMruFiles;

        private const string ValuePrefix = "File";

        private readonly string _registryKey;

        /// <summary>
        /// Reads the list kept under <paramref name="registryKey"/> (a path under HKEY_CURRENT_USER).
        /// </summary>
        public MruHelper(string registryKey)
        {
            _registryKey = registryKey;
            using (var key = Registry.CurrentUser.OpenSubKey(_registryKey, false))
            {
                for (var number = 1; number <= MaxFiles; number++)
                {
                    if (key?.GetValue(ValuePrefix + number) is string filepath && !string.IsNullOrWhiteSpace(filepath))
                    {
                        RecentFiles.Add(new RecentFile(RecentFiles.Count + 1, filepath));
                    }
                }
            }
        }

        /// <summary>
        /// The files, most recent first, numbered from 1.
        /// </summary>
        public List<RecentFile> RecentFiles { get; } = new List<RecentFile>();

        /// <summary>
        /// Puts the file first; the oldest file drops off when the list is full.
        /// </summary>
        public void InsertFile(string filepath)
        {
            var files = Others(filepath).Take(MaxFiles - 1).ToList();
            files.Insert(0, filepath);
            Save(files);
        }

        public void RemoveFile(string filepath)
        {
            Save(Others(filepath).ToList());
        }

        private IEnumerable<string> Others(string filepath) =>
            RecentFiles.Select(file => file.Filepath).Where(path => !string.Equals(path, filepath, StringComparison.OrdinalIgnoreCase));

        private void Save(IList<string> files)
        {
            RecentFiles.Clear();
            using (var key = Registry.CurrentUser.CreateSubKey(_registryKey))
            {
                for (var number = 1; number <= MaxFiles; number++)
                {
                    if (number <= files.Count)
                    {
                        key.SetValue(ValuePrefix + number, files[number - 1]);
                        RecentFiles.Add(new RecentFile(number, files[number - 1]));
                    }
                    else
                    {
                        key.DeleteValue(ValuePrefix + number, false);
                    }
                }
            }
        }

        /// <summary>
        /// A file of the list and its number in it.
        /// </summary>
        internal class RecentFile
        {
            public RecentFile(int number, string filepath)
            {
                Number = number;
                Filepath = filepath;
            }

            public int Number { get; }

            public string Filepath { get; }
        }
    }
}
