/*
 * Loads and saves the user's icon size, store auto-update flag and five user labels through
 * RegistryDataIo in the current user's Home Page configuration section. The registry provider is
 * only checked for null, to decide whether either method touches the registry at all. Load keeps
 * the logger that Save also uses, so Save failures before any Load go unlogged. Both methods
 * swallow exceptions after logging them.
 */
using System;
using System.Linq;
using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.Xcalibur.HomePage.Constants;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.Utilities;
using BrimerelFisher.Xcalibur.Service.Contract.Application;

namespace BrimerelFisher.Xcalibur.HomePage
{
    /// <summary>
    /// The settings of the user, kept under the Home Page configuration key of the registry. Flags
    /// are stored as the text "1" or "0" and the user labels as a multi-string value. Without a
    /// registry provider the settings keep their defaults and are not written.
    /// </summary>
    internal class UserSettings : IUserSettings
    {
        private const string ConfigurationSection = @"Home Page\Configuration";
        private const string ShowLargeIconsKey = "ShowLargeIcons";
        private const string EnableXAppStoreAutoUpdateKey = "EnableXAppStoreAutoUpdate";
        private const string UserLabelsKey = "UserLabels";
        private const int UserLabelCount = 5;

        private readonly ILegacyRegistryProvider _registryProvider;
        private ILogger _logger;

        public UserSettings(ILegacyRegistryProvider registryProvider)
        {
            _registryProvider = registryProvider;
        }

        public bool EnableXAppStoreAutoUpdate { get; private set; }

        public bool ShowLargeIcons { get; private set; } = true;

        /// <summary>
        /// Always five entries; callers change labels in place, since the array itself cannot be
        /// replaced.
        /// </summary>
        public string[] UserLabels { get; } = Enumerable.Repeat(string.Empty, UserLabelCount).ToArray();

        public bool SaveUserLabels { get; set; }

        public void Load(ILogger logger)
        {
            _logger = logger;
            if (_registryProvider == null)
            {
                return;
            }

            try
            {
                using (var regdata = new RegistryDataIo(TopLevelRegistryKey.CurrentUser, ConfigurationSection, false))
                {
                    // A section that was never written cannot be opened read-only, so every
                    // setting keeps its default.
                    if (!regdata.IsOpened)
                    {
                        return;
                    }

                    // A missing value reads as null, not "0", so large icons stay on unless "0"
                    // was stored.
                    ShowLargeIcons = regdata.ReadString(ShowLargeIconsKey) != "0";
                    // Auto-update needs an explicit "1"; a missing value leaves it off.
                    EnableXAppStoreAutoUpdate = regdata.ReadString(EnableXAppStoreAutoUpdateKey) == "1";
                    var labels = regdata.ReadMultiStrings(UserLabelsKey);
                    // Stored labels past the fifth are ignored; with fewer, e.g. three, slots 3
                    // and 4 keep their earlier values.
                    for (var i = 0; i < UserLabelCount && i < labels.Length; i++)
                    {
                        UserLabels[i] = labels[i];
                    }
                }
            }
            catch (Exception exception)
            {
                _logger?.LogError($"{nameof(UserSettings)}.{nameof(Load)} cannot complete - {exception}");
            }
        }

        public void Save(bool includeUserLabels = true)
        {
            if (_registryProvider == null)
            {
                return;
            }

            try
            {
                // The writable open creates the section when it does not exist yet.
                using (var regdata = new RegistryDataIo(TopLevelRegistryKey.CurrentUser, ConfigurationSection, true))
                {
                    regdata.WriteString(ShowLargeIconsKey, ShowLargeIcons ? "1" : "0");
                    regdata.WriteString(EnableXAppStoreAutoUpdateKey, EnableXAppStoreAutoUpdate ? "1" : "0");
                    // Labels are written only when the caller includes them and SaveUserLabels was
                    // set; clearing the flag afterwards makes later saves skip them until it is
                    // set again. If the write throws, the flag stays set.
                    if (includeUserLabels && SaveUserLabels)
                    {
                        regdata.WriteMultiStrings(UserLabelsKey, UserLabels);
                        SaveUserLabels = false;
                    }
                }
            }
            catch (Exception exception)
            {
                _logger?.LogError($"{nameof(UserSettings)}.{nameof(Save)} cannot complete - {exception}");
            }
        }
    }
}
