// Stand-in for the autosampler contract of the acquisition service (not available here); see
// README.md.
using System.Collections.Generic;
using BrimerelFisher.Xcalibur.Service.Contract.Constants;

namespace BrimerelFisher.Xcalibur.Service.Contract
{
    /// <summary>
    /// The configured autosampler: its trays and vials and its injection volumes.
    /// </summary>
    public interface IAutosamplerProvider
    {
        /// <summary>
        /// True when an autosampler is configured.
        /// </summary>
        bool HasAutosampler { get; }

        /// <summary>
        /// The kind of virtual autosampler the configuration stands for.
        /// </summary>
        VirtualAutosamplerType VirtualType { get; }

        /// <summary>
        /// The tray used when none is chosen.
        /// </summary>
        string GetAutosamplerDefaultTrayName();

        /// <summary>
        /// The vial after <paramref name="previousVial"/> on the tray; the first vial when
        /// <paramref name="previousVial"/> is empty. An empty tray name means the default tray.
        /// </summary>
        string GetNextAutosamplerVial(string previousVial, string trayName);

        /// <summary>
        /// True when the vial is a position of the tray. An empty position is valid only when
        /// <paramref name="allowEmpty"/> is true. The reasons a vial is refused are added to
        /// <paramref name="errors"/> when given.
        /// </summary>
        bool ValidateVial(string vialPosition, string trayName, bool allowEmpty, IList<string> errors = null);

        double GetInjectionVolumeDefault();

        double GetInjectionVolumeLowLimit();

        double GetInjectionVolumeHighLimit();

        /// <summary>
        /// The range of injection volumes; null when the autosampler gives none.
        /// </summary>
        LocalLimits GetInjectionVolumeLimits();

        /// <summary>
        /// The names of the trays, the default one first; empty without an autosampler.
        /// </summary>
        string[] GetAutosamplerTrayNames();
    }
}
