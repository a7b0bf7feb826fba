using System;
using System.Linq;
using BrimerelFisher.Xcalibur.HomePage.Constants;
using Microsoft.Win32;

namespace BrimerelFisher.Xcalibur.HomePage.Utilities
{
    /// <summary>
    /// Reads and writes the values of one registry key. Sections of the current user are relative
    /// to <see cref="RegistryConstants.XcaliburRootSection"/>; sections of the local machine are
    /// full paths. Numbers and flags are kept as little-endian binary values.
    /// </summary>
    internal class RegistryDataIo : IDisposable
    {
        private readonly RegistryKey _key;

        /// <summary>
        /// Opens the key of the section; a writable key is created when it is missing.
        /// </summary>
        public RegistryDataIo(TopLevelRegistryKey topLevelKey, string section, bool writable)
        {
            var root = topLevelKey == TopLevelRegistryKey.CurrentUser ? Registry.CurrentUser : Registry.LocalMachine;
            var path = topLevelKey == TopLevelRegistryKey.CurrentUser
                ? RegistryConstants.XcaliburRootSection + @"\" + section
                : section;
            _key = writable ? root.CreateSubKey(path) : root.OpenSubKey(path, false);
        }

        /// <summary>
        /// False when the key does not exist and was opened read-only.
        /// </summary>
        public bool IsOpened => _key != null;

        /// <summary>
        /// The text value, or null when it is missing.
        /// </summary>
        public string ReadString(string name)
        {
            return _key?.GetValue(name)?.ToString();
        }

        public void WriteString(string name, string value)
        {
            _key.SetValue(name, value ?? string.Empty, RegistryValueKind.String);
        }

        /// <summary>
        /// The lines of a multi-string value; empty when it is missing.
        /// </summary>
        public string[] ReadMultiStrings(string name)
        {
            return _key?.GetValue(name) as string[] ?? new string[0];
        }

        public void WriteMultiStrings(string name, string[] values)
        {
            _key.SetValue(name, values ?? new string[0], RegistryValueKind.MultiString);
        }

        /// <summary>
        /// A four-byte binary value as a number; 0 when it is missing or shorter.
        /// </summary>
        public int ReadBinaryInt32(string name)
        {
            return _key?.GetValue(name) is byte[] bytes && bytes.Length >= sizeof(int) ? BitConverter.ToInt32(bytes, 0) : 0;
        }

        public void WriteBinary(string name, int value)
        {
            _key.SetValue(name, BitConverter.GetBytes(value), RegistryValueKind.Binary);
        }

        /// <summary>
        /// A flag is written as the number 1 or 0.
        /// </summary>
        public void WriteBinary(string name, bool value)
        {
            WriteBinary(name, value ? 1 : 0);
        }

        /// <summary>
        /// A binary value as two-byte numbers; empty when it is missing.
        /// </summary>
        public short[] ReadBinaryShort(string name)
        {
            var bytes = _key?.GetValue(name) as byte[] ?? new byte[0];
            return Enumerable.Range(0, bytes.Length / sizeof(short)).Select(i => BitConverter.ToInt16(bytes, i * sizeof(short))).ToArray();
        }

        public void WriteBinaryShort(string name, short[] values)
        {
            _key.SetValue(name, (values ?? new short[0]).SelectMany(BitConverter.GetBytes).ToArray(), RegistryValueKind.Binary);
        }

        /// <inheritdoc />
        public void Dispose()
        {
            _key?.Dispose();
        }
    }
}
