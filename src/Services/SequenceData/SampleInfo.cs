/*
 * Builds one SampleInformation row for a new sequence from the shared NewSequenceModel settings
 * and the count, vial, sample type and level that each caller supplies. The blank, calibration, QC
 * and injection builders all create their rows through Create.
 */
using System;
using System.IO;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.Xcalibur.HomePage.Models.Sequence;

namespace BrimerelFisher.Xcalibur.HomePage.Services.SequenceData
{
    internal class SampleInfo
    {
        private readonly NewSequenceModel _newSequenceModel;

        public SampleInfo(NewSequenceModel newSequenceModel)
        {
            _newSequenceModel = newSequenceModel;
        }

        public SampleInformation Create(int count, string nextVial, SampleType sampleType, string level, double? defaultInjVol)
        {
            // A missing default volume becomes 10, and InjectionVolume below also replaces a zero
            // volume with 10.
            double defInjVol = defaultInjVol ?? 10;

            // The raw file name is the base name plus count with at least two digits, so base
            // "Run" with count 7 gives "Run07" and with 123 gives "Run123". The calibration file
            // is set only when no bracket type is selected. The sample id is the base id plus the
            // vial only when NotSetSampleId is off and the row is one of these: an unknown, any
            // standard type with CalibAddStandards and CalibFillInSampleIdForStandards on, or a QC
            // with both QC flags on. Every other row gets an empty id.
            return new SampleInformation
            {
                Path = _newSequenceModel.DataPathName,
                InstrumentMethodFile = _newSequenceModel.InstrumentMethod,
                ProcessingMethodFile = _newSequenceModel.ProcessingMethod,
                CalibrationFile = _newSequenceModel.SelectedBracketType == BracketType.None
                    ? _newSequenceModel.CalibrationFile
                    : string.Empty,
                RawFileName = _newSequenceModel.BaseFileName + $"{count:00}",
                SampleType = sampleType,
                Vial = nextVial,
                InjectionVolume = Math.Abs(defInjVol) < double.Epsilon ? 10 : defInjVol,
                SampleWeight = 0,
                SampleVolume = 0,
                SampleId =
                    !_newSequenceModel.NotSetSampleId && ((_newSequenceModel.CalibAddStandards && _newSequenceModel.CalibFillInSampleIdForStandards &&
                                                           (sampleType == SampleType.StdClbr ||
                                                            sampleType == SampleType.StdBracket || sampleType == SampleType.StdBracketStart ||
                                                            sampleType == SampleType.StdBracketEnd)) ||
                                                          (_newSequenceModel.QualityAddQCs && _newSequenceModel.QualityFillInSampleIdForQCs && sampleType == SampleType.QC) ||
                                                          sampleType == SampleType.Unknown)
                        ? _newSequenceModel.BaseSampleId + nextVial
                        : string.Empty,
                IstdAmount = 0,
                DilutionFactor = 1,
                CalibrationLevel = level
            };
        }
    }
}
