/*
 * Reads processing method files through ProcessingMethodFactory and exposes their components,
 * calibration and QC level names, and a validity check. All three public methods go through
 * ReadProcessingMethod, which logs any read failure. For components and levels a failed read still
 * yields the empty default method, while the validity check gets null and so reports false.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.CommonCore.Data.Interfaces;
using BrimerelFisher.CommonCore.XcaliburQuantitation;
using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;

namespace BrimerelFisher.Xcalibur.HomePage.Services
{
    [Export(typeof(IProcessingMethodProvider))]
    internal class ProcessingMethodProvider : IProcessingMethodProvider
    {
        private readonly ILogger _logger;

        [ImportingConstructor]
        public ProcessingMethodProvider(ILogger logger)
        {
            _logger = logger;
        }

        public ReadOnlyCollection<IQuanComponentAccess> GetComponents(string processingMethodFileName,
            MassOptions options)
        {
            IProcessingMethodAccess method = ReadProcessingMethod(processingMethodFileName, false, options);
            // Returns an empty collection instead of null when the method or its component list is
            // null.
            return method?.Components ?? new ReadOnlyCollection<IQuanComponentAccess>(new List<IQuanComponentAccess>());
        }

        public IList<IList<string>> GetLevels(string processingMethodFileName)
        {
            IList<IList<string>> levels = new List<IList<string>>();
            IProcessingMethodAccess method = ReadProcessingMethod(processingMethodFileName);
            // An empty list is returned when there is no method, no component, or no matching
            // compound below.
            if (method?.Components == null)
                return levels;

            ReadOnlyCollection<IQuanComponentAccess> components = method.Components;
            if (components.Count <= 0) return levels;

            // Picks the first target compound that has any calibration or QC levels; its levels
            // stand for the whole method.
            IQuanComponentAccess firstComponent =
                components.FirstOrDefault(
                    x => (x.CalibrationSettings?.TargetCompoundSettings.CalibrationLevels?.Count > 0 ||
                          x.CalibrationSettings?.TargetCompoundSettings.QcLevels?.Count > 0) &&
                         x.CalibrationSettings.ComponentType == ComponentType.TargetCompound);

            if (firstComponent?.CalibrationSettings == null)
                return levels;

            // Ordered by ascending BaseAmount: levels L2 at 5 and L1 at 1 give L1, L2; a null
            // level list leaves this entry null.
            IList<string> calibrationLevels = firstComponent.CalibrationSettings.TargetCompoundSettings
                .CalibrationLevels
                ?.OrderBy(level => level.BaseAmount).Select(level => level.Name).ToList();

            levels.Add(calibrationLevels);
            IList<string> qcLevels = firstComponent.CalibrationSettings.TargetCompoundSettings.QcLevels
                ?.OrderBy(level => level.BaseAmount).Select(level => level.Name).ToList();
            // The result holds exactly two entries, calibration names first and QC names second.
            levels.Add(qcLevels);
            return levels;
        }
        
        public bool IsFileValid(string processingMethodFileName)
        {
            return ReadProcessingMethod(processingMethodFileName, true) != null;
        }

        private IProcessingMethodAccess ReadProcessingMethod(string processingMethodFileName,
            bool checkValidOnly = false, MassOptions options = null)
        {
            // This default is returned when the read throws and checkValidOnly is false, so
            // callers other than IsFileValid get an empty method instead of null.
            IProcessingMethodAccess method = new ProcessingMethod();
            try
            {
                method = ProcessingMethodFactory.CreateMethodFromXcaliburFile(processingMethodFileName, options);
            }
            catch (Exception ex)
            {
                _logger.LogError($"Processing Method read error - {ex}");
                if (checkValidOnly)
                    method = null;
            }

            return method;
        }
    }

}
