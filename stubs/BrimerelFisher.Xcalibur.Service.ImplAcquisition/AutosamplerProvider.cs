// Stand-in for the autosampler of the acquisition service (not available here); see README.md.
// Plain stand-in: it keeps the trays and injection volumes it is configured with and computes
// vials from them (positions "A1", "A2", ... row by row, see TrayLayout). It is set up at start
// from the autosampler lines of InstrumentConfiguration.txt next to the program, when there are
// any. Without a tray it stands for a system with no autosampler hardware.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using BrimerelFisher.Xcalibur.Service.Contract;
using BrimerelFisher.Xcalibur.Service.Contract.Constants;
using BrimerelFisher.Xcalibur.Service.Contract.Vial;

namespace BrimerelFisher.Xcalibur.Service.ImplAcquisition
{
    /// <summary>
    /// The configured autosampler: its trays, vials and injection volumes.
    /// </summary>
    [Export(typeof(IAutosamplerProvider))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class AutosamplerProvider : IAutosamplerProvider
    {
        private readonly object _lock = new object();
        private readonly List<TrayLayout> _trays = new List<TrayLayout>();
        private VirtualAutosamplerType _virtualType = VirtualAutosamplerType.NoHardware;
        private LocalLimits _volumeLimits;
        private double _defaultVolume;

        /// <summary>
        /// Creates the autosampler of the instrument configuration next to the program (none when
        /// there is no program, as in tests).
        /// </summary>
        public AutosamplerProvider()
        {
            LoadConfiguration(AcquisitionManager.InstrumentConfigurationPath);
        }

        /// <inheritdoc />
        public bool HasAutosampler
        {
            get
            {
                lock (_lock)
                {
                    return _trays.Count > 0;
                }
            }
        }

        /// <summary>
        /// NoHardware until the autosampler is set up.
        /// </summary>
        public VirtualAutosamplerType VirtualType
        {
            get
            {
                lock (_lock)
                {
                    return _virtualType;
                }
            }
        }

        /// <summary>
        /// Sets up the autosampler: its kind, its injection volumes (default and inclusive limits)
        /// and its trays; the first tray is the default one.
        /// </summary>
        public void Configure(VirtualAutosamplerType virtualType, double defaultVolume, double lowLimit, double highLimit, params TrayLayout[] trays)
        {
            if (trays == null || trays.Length == 0)
            {
                throw new ArgumentException("An autosampler has at least one tray.", nameof(trays));
            }

            lock (_lock)
            {
                _virtualType = virtualType;
                _defaultVolume = defaultVolume;
                _volumeLimits = new LocalLimits(lowLimit, highLimit);
                _trays.Clear();
                _trays.AddRange(trays);
            }
        }

        /// <summary>
        /// Sets up the autosampler from an instrument configuration file, if it exists and has a line
        /// "autosampler|&lt;kind&gt;|&lt;default volume&gt;|&lt;low limit&gt;|&lt;high limit&gt;"; each line
        /// "tray|&lt;name&gt;|&lt;rows&gt;|&lt;columns&gt;" adds a tray, the first being the default.
        /// </summary>
        public void LoadConfiguration(string path)
        {
            var lines = AcquisitionManager.ReadInstrumentConfiguration(path);
            var autosampler = lines.FirstOrDefault(fields => fields[0] == "autosampler");
            if (autosampler != null)
            {
                Configure(
                    (VirtualAutosamplerType)Enum.Parse(typeof(VirtualAutosamplerType), autosampler[1]),
                    double.Parse(autosampler[2], CultureInfo.InvariantCulture),
                    double.Parse(autosampler[3], CultureInfo.InvariantCulture),
                    double.Parse(autosampler[4], CultureInfo.InvariantCulture),
                    lines.Where(fields => fields[0] == "tray").Select(fields => new TrayLayout(fields[1], int.Parse(fields[2]), int.Parse(fields[3]))).ToArray());
            }
        }

        /// <summary>
        /// The name of the first tray; empty without an autosampler.
        /// </summary>
        public string GetAutosamplerDefaultTrayName()
        {
            lock (_lock)
            {
                return _trays.FirstOrDefault()?.Name ?? string.Empty;
            }
        }

        /// <inheritdoc />
        public string[] GetAutosamplerTrayNames()
        {
            lock (_lock)
            {
                return _trays.Select(t => t.Name).ToArray();
            }
        }

        /// <summary>
        /// Empty without an autosampler, for an unknown tray and after the last vial of the tray.
        /// </summary>
        public string GetNextAutosamplerVial(string previousVial, string trayName)
        {
            lock (_lock)
            {
                return FindTray(trayName)?.Next(previousVial) ?? string.Empty;
            }
        }

        /// <summary>
        /// Without an autosampler every vial is accepted: there is nothing to check it against.
        /// </summary>
        public bool ValidateVial(string vialPosition, string trayName, bool allowEmpty, IList<string> errors = null)
        {
            lock (_lock)
            {
                if (_trays.Count == 0)
                {
                    return true;
                }

                if (string.IsNullOrWhiteSpace(vialPosition))
                {
                    if (!allowEmpty)
                    {
                        errors?.Add("No vial position is given.");
                    }

                    return allowEmpty;
                }

                var tray = FindTray(trayName);
                if (tray == null)
                {
                    errors?.Add("The autosampler has no tray '" + trayName + "'.");
                    return false;
                }

                if (!tray.Contains(vialPosition))
                {
                    errors?.Add("'" + vialPosition + "' is not a position of tray '" + tray.Name + "'.");
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// 0 without an autosampler.
        /// </summary>
        public double GetInjectionVolumeDefault()
        {
            lock (_lock)
            {
                return _defaultVolume;
            }
        }

        /// <summary>
        /// 0 without an autosampler.
        /// </summary>
        public double GetInjectionVolumeLowLimit()
        {
            lock (_lock)
            {
                return _volumeLimits?.LowerLimit ?? 0;
            }
        }

        /// <summary>
        /// 0 without an autosampler.
        /// </summary>
        public double GetInjectionVolumeHighLimit()
        {
            lock (_lock)
            {
                return _volumeLimits?.UpperLimit ?? 0;
            }
        }

        /// <inheritdoc />
        public LocalLimits GetInjectionVolumeLimits()
        {
            lock (_lock)
            {
                return _volumeLimits;
            }
        }

        /// <summary>
        /// The named tray; the default tray for an empty name; null when there is none.
        /// </summary>
        private TrayLayout FindTray(string trayName)
        {
            return string.IsNullOrWhiteSpace(trayName)
                ? _trays.FirstOrDefault()
                : _trays.FirstOrDefault(t => string.Equals(t.Name, trayName, StringComparison.OrdinalIgnoreCase));
        }
    }
}
