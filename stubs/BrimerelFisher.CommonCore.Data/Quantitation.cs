// Stand-in for the processing-method types of the quantitation library (not available here); see
// README.md. A small working replacement with a plain file format of its own: a processing-method
// file (".pmd") is one UTF-8 JSON object (enums by name) with the components in method order:
//   { "Components": [ { "Name",
//       "Location": { "UserEnteredRT" },                     expected retention time, minutes
//       "AllChromatogramSettings": { "Instrument", "TraceOperator", "Filter",
//           "ChroSettings":  { "Trace", "Filter", "MassRanges": [ { "Low", "High" } ],
//                              "MassRangeCount", "FragmentMass" },
//           "ChroSettings2": { same, for the second trace of an operator } },
//       "SmoothingSettings": { "SmoothMethod", "SmoothingPoints", "SmoothRepeat" },
//       "CalibrationSettings": { "ComponentType",           absent when not calibrated
//           "TargetCompoundSettings": { "CalibrationLevels": [ { "Name", "BaseAmount" } ],
//                                       "QcLevels":          [ { "Name", "BaseAmount" } ] } } } ] }
// A name given without ".pmd" is looked up with it. A mass range given as one mass (Low equal to
// High) is widened by the tolerance of the mass options the method is read with.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using BrimerelFisher.CommonCore.Data;
using BrimerelFisher.CommonCore.Data.Business;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BrimerelFisher.CommonCore.XcaliburQuantitation
{
    /// <summary>
    /// Where a component is expected to elute.
    /// </summary>
    public interface IComponentLocation
    {
        /// <summary>
        /// The retention time the user entered, in minutes.
        /// </summary>
        double UserEnteredRT { get; }
    }

    /// <summary>
    /// A component (compound) of a processing method.
    /// </summary>
    public interface IQuanComponentAccess
    {
        string Name { get; }

        IComponentLocation Location { get; }

        /// <summary>
        /// The trace the component is detected on.
        /// </summary>
        PeakChromatogramSettings AllChromatogramSettings { get; }

        SmoothingSettings SmoothingSettings { get; }

        /// <summary>
        /// How the component is calibrated; null when the method does not calibrate it.
        /// </summary>
        CalibrationSettings CalibrationSettings { get; }
    }

    /// <summary>
    /// The role of a component in the calibration.
    /// </summary>
    public enum ComponentType
    {
        TargetCompound
    }

    /// <summary>
    /// A named amount level of a calibration or of quality control.
    /// </summary>
    public class CalibrationLevel
    {
        public CalibrationLevel(string name, double baseAmount)
        {
            Name = name;
            BaseAmount = baseAmount;
        }

        public string Name { get; }

        /// <summary>
        /// The amount of the component at this level.
        /// </summary>
        public double BaseAmount { get; }
    }

    /// <summary>
    /// The levels of a target compound.
    /// </summary>
    public class TargetCompoundSettings
    {
        public TargetCompoundSettings(IList<CalibrationLevel> calibrationLevels, IList<CalibrationLevel> qcLevels)
        {
            CalibrationLevels = new ReadOnlyCollection<CalibrationLevel>(calibrationLevels ?? new List<CalibrationLevel>());
            QcLevels = new ReadOnlyCollection<CalibrationLevel>(qcLevels ?? new List<CalibrationLevel>());
        }

        public ReadOnlyCollection<CalibrationLevel> CalibrationLevels { get; }

        public ReadOnlyCollection<CalibrationLevel> QcLevels { get; }
    }

    /// <summary>
    /// How a component is calibrated.
    /// </summary>
    public class CalibrationSettings
    {
        public CalibrationSettings(ComponentType componentType, TargetCompoundSettings targetCompoundSettings)
        {
            ComponentType = componentType;
            TargetCompoundSettings = targetCompoundSettings;
        }

        public ComponentType ComponentType { get; }

        public TargetCompoundSettings TargetCompoundSettings { get; }
    }

    /// <summary>
    /// A processing method as read from its file.
    /// </summary>
    public interface IProcessingMethodAccess
    {
        /// <summary>
        /// The components, in method order.
        /// </summary>
        ReadOnlyCollection<IQuanComponentAccess> Components { get; }
    }

    /// <summary>
    /// A processing method held in memory.
    /// </summary>
    public class ProcessingMethod : IProcessingMethodAccess
    {
        /// <summary>
        /// Creates a method without components.
        /// </summary>
        public ProcessingMethod()
            : this(new List<IQuanComponentAccess>())
        {
        }

        public ProcessingMethod(IList<IQuanComponentAccess> components)
        {
            Components = new ReadOnlyCollection<IQuanComponentAccess>(components);
        }

        public ReadOnlyCollection<IQuanComponentAccess> Components { get; }
    }

    /// <summary>
    /// Reads processing methods.
    /// </summary>
    public static class ProcessingMethodFactory
    {
        /// <summary>
        /// The extension of processing-method files; a name given without it is looked up with it.
        /// </summary>
        private const string FileExtension = ".pmd";

        /// <summary>
        /// Reads the method file; <paramref name="options"/> (may be null) sets how masses are
        /// matched. Throws when the file cannot be read.
        /// </summary>
        public static IProcessingMethodAccess CreateMethodFromXcaliburFile(string fileName, MassOptions options)
        {
            if (!File.Exists(fileName) && !fileName.EndsWith(FileExtension, StringComparison.OrdinalIgnoreCase))
            {
                fileName += FileExtension;
            }

            var file = JsonConvert.DeserializeObject<ProcessingMethodFile>(File.ReadAllText(fileName), new StringEnumConverter());
            if (file?.Components == null)
            {
                throw new InvalidDataException("'" + fileName + "' is not a processing method.");
            }

            foreach (var component in file.Components)
            {
                Widen(component.AllChromatogramSettings?.ChroSettings, options);
                Widen(component.AllChromatogramSettings?.ChroSettings2, options);
            }

            return new ProcessingMethod(file.Components.Cast<IQuanComponentAccess>().ToList());
        }

        private static void Widen(ChromatogramTraceSettings settings, MassOptions options)
        {
            if (settings?.MassRanges == null || options == null)
            {
                return;
            }

            settings.MassRanges = settings.MassRanges.Select(range =>
            {
                if (range.Low != range.High)
                {
                    return range;
                }

                var tolerance = options.ToleranceUnits == ToleranceUnits.ppm ? range.Low * options.Tolerance / 1e6
                    : options.ToleranceUnits == ToleranceUnits.mmu ? options.Tolerance / 1000
                    : options.Tolerance;
                return new Range(range.Low - tolerance, range.High + tolerance);
            }).ToArray();
        }

        /// <summary>
        /// What a processing-method file holds.
        /// </summary>
        private class ProcessingMethodFile
        {
            public List<QuanComponent> Components { get; set; }
        }

        /// <summary>
        /// A component as read from the file.
        /// </summary>
        private class QuanComponent : IQuanComponentAccess
        {
            public string Name { get; set; }

            public ComponentLocation Location { get; set; }

            IComponentLocation IQuanComponentAccess.Location => Location;

            public PeakChromatogramSettings AllChromatogramSettings { get; set; }

            public SmoothingSettings SmoothingSettings { get; set; }

            public CalibrationSettings CalibrationSettings { get; set; }
        }

        /// <summary>
        /// The expected retention time of a component.
        /// </summary>
        private class ComponentLocation : IComponentLocation
        {
            public double UserEnteredRT { get; set; }
        }
    }
}
