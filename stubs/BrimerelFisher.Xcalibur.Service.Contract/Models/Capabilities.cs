// Stand-in for the sequence capability models of the instrument software (not available here);
// see README.md. A capability is an extension of a sequence (extra grid columns, Gateshead
// settings, re-injection); the capabilities of a sequence are kept as JSON in a user label.
using System;
using System.Collections.Generic;
using System.Linq;
using Brimerel.Xcalibur.Common.Models.Experiment.Capabilities.Data;
using Brimerel.Xcalibur.Common.Models.Experiment.Capabilities.GhInfoCapability;

namespace Brimerel.Xcalibur.Common.Models.Experiment.Capabilities
{
    /// <summary>
    /// The capabilities a sequence can have. A combined value stands for the set of its flags.
    /// </summary>
    [Flags]
    public enum CapabilityTypes
    {
        None = 0,
        ExtraColumns = 1,
        GatesHeadConfig = 2,
        ReInject = 4,

        /// <summary>
        /// The capabilities of a Gateshead sequence: its settings and their extra columns.
        /// </summary>
        GhInfoCapability = ExtraColumns | GatesHeadConfig
    }

    /// <summary>
    /// Base of the capabilities of a sequence.
    /// </summary>
    public abstract class BaseCapability
    {
    }

    /// <summary>
    /// A capability that brings its own columns to the sequence grid.
    /// </summary>
    public interface ISupportExtraColumns
    {
        /// <summary>
        /// The columns the capability adds, by column name.
        /// </summary>
        IDictionary<string, ExtraColumnInfo> DefaultExtraColumns { get; }
    }

    /// <summary>
    /// The extra columns of a sequence grid, gathered from all its capabilities.
    /// </summary>
    public class ExtraColumnsCapability : BaseCapability
    {
        /// <summary>
        /// The columns by "Owner_Name".
        /// </summary>
        public IDictionary<string, ExtraColumnInfo> ExtraColumns { get; set; } = new Dictionary<string, ExtraColumnInfo>();
    }

    /// <summary>
    /// Marks a sequence whose acquired samples may be injected again.
    /// </summary>
    public class ReInjectCapability : BaseCapability
    {
    }

    /// <summary>
    /// A column a capability adds to the sequence grid.
    /// </summary>
    public class ExtraColumnInfo
    {
        /// <summary>
        /// The capability the column belongs to.
        /// </summary>
        public string Owner { get; set; }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        /// <summary>
        /// The position of the column in the grid.
        /// </summary>
        public int TypeToColumnPosition { get; set; }

        public int Width { get; set; }

        public bool Visible { get; set; }
    }

    /// <summary>
    /// Creates the default capabilities and their per-row data.
    /// </summary>
    public static class CapabilityHelpers
    {
        /// <summary>
        /// A new capability with its default settings for each given single type; None and unknown
        /// types are left out.
        /// </summary>
        public static IEnumerable<KeyValuePair<CapabilityTypes, BaseCapability>> CreateCapabilitiesDefaults(IEnumerable<CapabilityTypes> capabilityTypes)
        {
            foreach (var type in capabilityTypes.Distinct())
            {
                BaseCapability capability;
                switch (type)
                {
                    case CapabilityTypes.ExtraColumns:
                        capability = new ExtraColumnsCapability();
                        break;
                    case CapabilityTypes.GatesHeadConfig:
                        capability = new GatesHeadConfigCapability();
                        break;
                    case CapabilityTypes.ReInject:
                        capability = new ReInjectCapability();
                        break;
                    default:
                        continue;
                }

                yield return new KeyValuePair<CapabilityTypes, BaseCapability>(type, capability);
            }
        }

        /// <summary>
        /// The default per-row data for each given type that has per-row data.
        /// </summary>
        public static IEnumerable<KeyValuePair<CapabilityTypes, BaseCapabilityData>> CreateCapabilityDataDefaults(IEnumerable<CapabilityTypes> capabilityTypes)
        {
            return capabilityTypes.Distinct()
                .Where(type => type == CapabilityTypes.ExtraColumns)
                .Select(type => new KeyValuePair<CapabilityTypes, BaseCapabilityData>(type, new ExtraColumnsCapabilityData()));
        }
    }
}

namespace Brimerel.Xcalibur.Common.Models.Experiment.Capabilities.Data
{
    using System.Collections.Generic;

    /// <summary>
    /// Base of the values a capability keeps for one sequence row.
    /// </summary>
    public abstract class BaseCapabilityData
    {
    }

    /// <summary>
    /// The values of the extra columns in one sequence row, by column name.
    /// </summary>
    public class ExtraColumnsCapabilityData : BaseCapabilityData
    {
        public Dictionary<string, string> Values { get; set; } = new Dictionary<string, string>();
    }
}

namespace Brimerel.Xcalibur.Common.Models.Experiment.Capabilities.GhInfoCapability
{
    using System.Collections.Generic;

    /// <summary>
    /// How the LC of a Gateshead system runs the sequence.
    /// </summary>
    public enum GhRunMode
    {
        Standard,
        Priority,
        Tandem,
        WithoutLc,
        Plate
    }

    /// <summary>
    /// The Gateshead settings of a sequence: run mode, fail-over and the card position column.
    /// </summary>
    public class GatesHeadConfigCapability : BaseCapability, ISupportExtraColumns
    {
        /// <summary>
        /// The name of the column that holds the card position of a row.
        /// </summary>
        public const string CardPositionColumnName = "GhCardPosition";

        public GhRunMode RunMode { get; set; }

        public bool FailOverMode { get; set; }

        /// <summary>
        /// True when the card position of the rows cannot be edited.
        /// </summary>
        public bool IsCardPositionReadOnly { get; set; }

        /// <inheritdoc />
        public IDictionary<string, ExtraColumnInfo> DefaultExtraColumns { get; set; } = new Dictionary<string, ExtraColumnInfo>
        {
            {
                CardPositionColumnName,
                new ExtraColumnInfo
                {
                    Owner = nameof(CapabilityTypes.GatesHeadConfig),
                    Name = CardPositionColumnName,
                    DisplayName = "Card Position",
                    Width = 100,
                    Visible = true
                }
            }
        };
    }
}
