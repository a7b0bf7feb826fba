// Stand-in for the Gateshead sequence controller (not available here); see README.md.
// Plain stand-in: it keeps the run mode, fail-over, card methods and rows it is given and answers
// from them; the instrument's Gateshead configuration is set with the public Configure method, and
// as a start-up step it hands that configuration to the system model.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Brimerel.Xcalibur.Common.Models.Experiment;
using Brimerel.Xcalibur.Common.Models.Experiment.Capabilities;
using Brimerel.Xcalibur.Common.Models.Experiment.Capabilities.GhInfoCapability;
using Brimerel.Xcalibur.Common.Models.GatesheadConfiguration;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.Xcalibur.Gateshead.Contracts;
using BrimerelFisher.Xcalibur.Sequence.Data;
using BrimerelFisher.Xcalibur.Sequence.ViewModels;
using BrimerelFisher.Xcalibur.Service.Contract.Application;

namespace BrimerelFisher.Xcalibur.Gateshead.Parts
{
    /// <summary>
    /// Sets up the Gateshead rows of the sequence being edited; at start-up it fills in the
    /// system's Gateshead configuration.
    /// </summary>
    [Export(typeof(IGhSequenceController))]
    [Export(typeof(IApplicationInit))]
    [ApplicationInit(100)]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class GhSequenceController : IGhSequenceController, IApplicationInit
    {
        private const string MethodExtension = ".meth";

        private readonly Dictionary<string, string> _cardMethods = new Dictionary<string, string>();
        private readonly HashSet<SampleInformation> _ghSamples = new HashSet<SampleInformation>();
        private readonly List<string> _recentMethods = new List<string>();

        /// <summary>
        /// The kind of Gateshead configuration of the instrument.
        /// </summary>
        public GhConfigurationType ConfigurationType { get; private set; }

        /// <inheritdoc />
        public bool IsFullGatesheadConfiguration { get; private set; }

        /// <inheritdoc />
        public bool CanLcSupportTandemMode { get; private set; }

        /// <inheritdoc />
        public GhRunMode RunMode { get; private set; }

        /// <inheritdoc />
        public bool IsLcModeTandem => RunMode == GhRunMode.Tandem;

        /// <inheritdoc />
        public bool IsFailOverModeEnabled { get; private set; }

        /// <summary>
        /// True when the card position column is read-only.
        /// </summary>
        public bool IsGhCardPositionReadOnly { get; private set; }

        /// <summary>
        /// The capabilities of the sequence last given.
        /// </summary>
        public IDictionary<CapabilityTypes, BaseCapability> SequenceCapabilities { get; private set; }

        /// <summary>
        /// The card position the rows were last set up from; null for the first card.
        /// </summary>
        public string StartCardPosition { get; private set; }

        /// <summary>
        /// The methods submitted sequences used, the most recent first.
        /// </summary>
        public IReadOnlyList<string> RecentInstrumentMethods => _recentMethods;

        /// <summary>
        /// Simulation: the Gateshead configuration of the instrument.
        /// </summary>
        public void Configure(GhConfigurationType configurationType, bool isFullGatesheadConfiguration, bool canLcSupportTandemMode)
        {
            ConfigurationType = configurationType;
            IsFullGatesheadConfiguration = isFullGatesheadConfiguration;
            CanLcSupportTandemMode = canLcSupportTandemMode;
        }

        /// <summary>
        /// Sets the system's Gateshead configuration from the instrument's.
        /// </summary>
        public void InitCritical(ISystemModel model)
        {
            ((SystemModel)model).GatesheadConfiguration = new GatesheadConfigurationModel
            {
                GatesheadConfigurationType = ConfigurationType,
                IsFullGatesheadConfiguration = IsFullGatesheadConfiguration,
                CanLcSupportTandemMode = CanLcSupportTandemMode
            };
        }

        /// <inheritdoc />
        public Task InitNonCritical(ISystemModel model)
        {
            return Task.CompletedTask;
        }

        /// <inheritdoc />
        public void SetRunMode(SequenceExtensionInfo capability, IDictionary<CapabilityTypes, BaseCapability> sequenceCapabilities, GhRunMode runMode)
        {
            SequenceCapabilities = sequenceCapabilities;
            RunMode = runMode;
        }

        /// <inheritdoc />
        public void SetFailOverMode(SequenceExtensionInfo capability, bool failOverMode)
        {
            IsFailOverModeEnabled = failOverMode;
        }

        /// <inheritdoc />
        public void SetGhCardPositionColumnReadOnlyProperty(SequenceExtensionInfo capability, bool isReadOnly)
        {
            IsGhCardPositionReadOnly = isReadOnly;
        }

        /// <inheritdoc />
        public void SetSequenceCapabilities(IDictionary<CapabilityTypes, BaseCapability> sequenceCapabilities)
        {
            SequenceCapabilities = sequenceCapabilities;
        }

        /// <summary>
        /// Takes the rows as the Gateshead rows of their sequence.
        /// </summary>
        public void SetGhCardPosition(IList<SequenceItemViewModel> items, bool canLcSupportTandemMode, string startPosition)
        {
            StartCardPosition = startPosition;
            _ghSamples.Clear();
            foreach (var item in items ?? Enumerable.Empty<SequenceItemViewModel>())
            {
                if (item?.Sample != null)
                {
                    _ghSamples.Add(item.Sample);
                }
            }
        }

        /// <summary>
        /// The rows keep their values; the stand-in has no flow paths to alternate.
        /// </summary>
        public void SetLrLrPatternForTandem(IList<SequenceItemViewModel> items)
        {
        }

        /// <inheritdoc />
        public void SetInstrumentMethodEmpty(IList<SequenceItemViewModel> items)
        {
            SetInstrumentMethod(items, string.Empty);
        }

        /// <summary>
        /// Gives every row the method, without its file extension as the grid shows methods.
        /// </summary>
        public void SetTandemModeInstrumentMethod(IList<SequenceItemViewModel> items, string method)
        {
            SetInstrumentMethod(items, (method ?? string.Empty).Replace(MethodExtension, string.Empty));
        }

        /// <inheritdoc />
        public void SetCardMethodInfo(IDictionary<string, string> methodInfo)
        {
            _cardMethods.Clear();
            foreach (var pair in methodInfo ?? new Dictionary<string, string>())
            {
                _cardMethods[pair.Key] = pair.Value;
            }
        }

        /// <inheritdoc />
        public string GetMethodForCard(string cardPosition)
        {
            return cardPosition != null && _cardMethods.TryGetValue(cardPosition, out var method) ? method : null;
        }

        /// <inheritdoc />
        public IList<string> GetExtraColumns(IEnumerable<ExtraColumnInfo> extraColumnDefinitions)
        {
            return (extraColumnDefinitions ?? Enumerable.Empty<ExtraColumnInfo>())
                .Where(definition => definition != null)
                .Select(definition => definition.Name)
                .ToList();
        }

        /// <summary>
        /// True when a sample of the sequence is one of the rows last set up with card positions.
        /// </summary>
        public bool IsGateheadSequence(ISequenceData sequence)
        {
            return sequence?.Samples != null && sequence.Samples.Any(_ghSamples.Contains);
        }

        /// <inheritdoc />
        public void UpdateInstrumentMethodsUsedToJson(IEnumerable<string> usedMethods)
        {
            var methods = (usedMethods ?? Enumerable.Empty<string>()).Where(m => !string.IsNullOrEmpty(m)).Distinct().ToList();
            _recentMethods.RemoveAll(m => methods.Contains(m, StringComparer.OrdinalIgnoreCase));
            _recentMethods.InsertRange(0, methods);
        }

        private static void SetInstrumentMethod(IList<SequenceItemViewModel> items, string method)
        {
            foreach (var item in items ?? Enumerable.Empty<SequenceItemViewModel>())
            {
                if (item != null)
                {
                    item.InstMeth = method;
                }
            }
        }
    }
}
