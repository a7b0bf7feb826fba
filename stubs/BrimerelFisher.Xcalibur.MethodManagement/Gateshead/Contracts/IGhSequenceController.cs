// Stand-in for the Gateshead contracts (not available here); see README.md.
using System.Collections.Generic;
using Brimerel.Xcalibur.Common.Models.Experiment;
using Brimerel.Xcalibur.Common.Models.Experiment.Capabilities;
using Brimerel.Xcalibur.Common.Models.Experiment.Capabilities.GhInfoCapability;
using BrimerelFisher.Xcalibur.Sequence.Data;
using BrimerelFisher.Xcalibur.Sequence.ViewModels;

namespace BrimerelFisher.Xcalibur.Gateshead.Contracts
{
    /// <summary>
    /// Sets up the Gateshead rows of the sequence being edited: run mode, fail-over, card
    /// positions and instrument methods.
    /// </summary>
    public interface IGhSequenceController
    {
        /// <summary>
        /// True when the instrument has the full Gateshead configuration.
        /// </summary>
        bool IsFullGatesheadConfiguration { get; }

        /// <summary>
        /// True when the LC has two pumps and can run the tandem mode.
        /// </summary>
        bool CanLcSupportTandemMode { get; }

        GhRunMode RunMode { get; }

        /// <summary>
        /// True when the run mode is <see cref="GhRunMode.Tandem"/>.
        /// </summary>
        bool IsLcModeTandem { get; }

        bool IsFailOverModeEnabled { get; }

        /// <summary>
        /// Sets the run mode of the sequence.
        /// </summary>
        void SetRunMode(SequenceExtensionInfo capability, IDictionary<CapabilityTypes, BaseCapability> sequenceCapabilities, GhRunMode runMode);

        void SetFailOverMode(SequenceExtensionInfo capability, bool failOverMode);

        /// <summary>
        /// Makes the card position column read-only or editable.
        /// </summary>
        void SetGhCardPositionColumnReadOnlyProperty(SequenceExtensionInfo capability, bool isReadOnly);

        void SetSequenceCapabilities(IDictionary<CapabilityTypes, BaseCapability> sequenceCapabilities);

        /// <summary>
        /// Gives the rows their card positions, starting at <paramref name="startPosition"/> (null: the first card).
        /// </summary>
        void SetGhCardPosition(IList<SequenceItemViewModel> items, bool canLcSupportTandemMode, string startPosition);

        /// <summary>
        /// Applies the alternating pattern of the two LC flow paths to the rows in tandem mode.
        /// </summary>
        void SetLrLrPatternForTandem(IList<SequenceItemViewModel> items);

        /// <summary>
        /// Clears the instrument method of every row.
        /// </summary>
        void SetInstrumentMethodEmpty(IList<SequenceItemViewModel> items);

        /// <summary>
        /// Gives every row the method chosen for the tandem mode.
        /// </summary>
        void SetTandemModeInstrumentMethod(IList<SequenceItemViewModel> items, string method);

        /// <summary>
        /// Sets the method file of each card, by card position; null clears them.
        /// </summary>
        void SetCardMethodInfo(IDictionary<string, string> methodInfo);

        /// <summary>
        /// The method file of the card at the position; null when none is known.
        /// </summary>
        string GetMethodForCard(string cardPosition);

        /// <summary>
        /// The names of the extra columns among the given definitions.
        /// </summary>
        IList<string> GetExtraColumns(IEnumerable<ExtraColumnInfo> extraColumnDefinitions);

        /// <summary>
        /// True when the sequence holds Gateshead rows.
        /// </summary>
        bool IsGateheadSequence(ISequenceData sequence);

        /// <summary>
        /// Adds the methods a submitted sequence used to the recently used methods.
        /// </summary>
        void UpdateInstrumentMethodsUsedToJson(IEnumerable<string> usedMethods);
    }
}
