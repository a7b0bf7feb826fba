// Stand-in for the processing-method types of the quantitation library (not available here); see
// README.md. Reading processing-method files is written with the sequence/raw-data services.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using BrimerelFisher.CommonCore.Data.Business;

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
        /// Reads the method file; <paramref name="options"/> (may be null) sets how masses are
        /// matched. Throws when the file cannot be read.
        /// </summary>
        public static IProcessingMethodAccess CreateMethodFromXcaliburFile(string fileName, MassOptions options)
        {
            throw new NotImplementedException("file format written with the sequence/raw-data services");
        }
    }
}
