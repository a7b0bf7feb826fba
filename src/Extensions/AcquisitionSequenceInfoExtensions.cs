using System;
using Brimerel.Xcalibur.Common.Models.Experiment;

namespace BrimerelFisher.Xcalibur.HomePage.Extensions
{
    internal static class AcquisitionSequenceInfoExtensions
    {
        /// <summary>
        ///     Finds the DisplayRowNumber related to a given guid; returns the row before the sequence start row (or 0) if not found.
        /// </summary>
        public static RowDataExtra ToRowDataExtra(this Brimerel.Xcalibur.Common.Models.SequenceData.Models.AcquisitionSequenceInfo acquisitionSequenceInfo, Guid sampleGuid)
        {
            // With a start row of 5 the fallback is 4; a null sequence or missing start row gives
            // 0.
            var rowNumber = acquisitionSequenceInfo?.OtherSequenceData?.StartSequenceRowNumber - 1 ?? 0;
            var isStartupMethod = false;
            var isShutdownMethod = false;

            var sampleInformationModels = acquisitionSequenceInfo?.AcquisitionSamples;
            if (sampleInformationModels == null)
            {
                return new RowDataExtra
                {
                    RowNumber = rowNumber,
                    IsStartupMethod = false,
                    IsShutdownMethod = false
                };
            }

            // The startup and shutdown flags are overwritten on every sample visited, so when the
            // guid is absent they describe the last sample, not a match.
            foreach (var sampleInformationModel in sampleInformationModels)
            {
                isStartupMethod = sampleInformationModel.IsStartUpMethod;
                isShutdownMethod = sampleInformationModel.IsShutDownMethod;
                if (sampleInformationModel.Id != sampleGuid)
                {
                    continue;
                }

                rowNumber = sampleInformationModel.DisplayRowNumber;
                break;
            }

            // On a match both flags and the row number come from the matching sample.
            return new RowDataExtra
            {
                RowNumber = rowNumber,
                IsStartupMethod = isStartupMethod,
                IsShutdownMethod = isShutdownMethod
            };
        }

        /// <summary>
        ///     Finds the DisplayRowNumber related to a given guid; returns the row before the sequence start row (or 0) if not found.
        /// </summary>
        public static int ToRowNumber(this Brimerel.Xcalibur.Common.Models.SequenceData.Models.AcquisitionSequenceInfo acquisitionSequenceInfo, Guid sampleGuid)
        {
            return ToRowDataExtra(acquisitionSequenceInfo, sampleGuid).RowNumber;
        }
    }
}
