/*
 * Builds an unbracketed sequence. For each calibration set it adds a blank, the calibration
 * levels, a blank, the QCs with their blank, then that set's share of unknown samples. Every
 * builder appends to one SequenceData.Samples list, and one count and one vial cursor pass through
 * them in this order, so row numbers and vials follow sequence order. Only the first calibration
 * row is StdClbr and later standards are StdBracket.
 */
using System.Collections.Generic;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.Models.Sequence;
using BrimerelFisher.Xcalibur.HomePage.ViewModels.Sequence;
using BrimerelFisher.Xcalibur.Service.Contract;
using BrimerelFisher.Xcalibur.Sequence.Data;

namespace BrimerelFisher.Xcalibur.HomePage.Services.SequenceData
{
    internal class SequenceDataNoneBracket : ISequenceDataPreparer
    {
        public SequenceDataNoneBracket(IAutosamplerProvider autosamplerProvider, NewSequenceModel newSequenceModel, IList<IList<string>> levels)
        {
            NewSequenceModel = newSequenceModel;
            AutosamplerProvider = autosamplerProvider;

            // levels[0] holds the calibration levels and levels[1] the QC levels. With fewer than
            // two lists, both are empty and no standards or QCs are added.
            if (levels != null && levels.Count >= 2)
            {
                CalLevels = levels[0];
                QcLevels = levels[1];
            }
            else
            {
                CalLevels = new List<string>();
                QcLevels = new List<string>();
            }

            // The sequence data is made here rather than in Create, so each Create call appends to
            // this same object.
            SequenceData = SequenceFactory.Instance.CreateSequenceData();
            ((ISequenceInfoEdit)SequenceData.Info).Bracket = NewSequenceModel.SelectedBracketType;
            ((ISequenceInfoEdit)SequenceData.Info).TrayConfiguration = newSequenceModel.SelectedTrayName;
        }

        private IAutosamplerProvider AutosamplerProvider { get; }

        private NewSequenceModel NewSequenceModel { get; }

        private ISequenceData SequenceData { get; }

        private IList<string> CalLevels { get; }

        private IList<string> QcLevels { get; }

        public SequenceDataResult Create(string firstVialPosition)
        {
            string initialVial = NewSequenceModel.InitialVialPosition;
            string tempVial = string.Empty;
            string blankVial = string.Empty;

            SequenceDataResult sequenceDataResult = Initialize(firstVialPosition, out SampleInfoBlank sampleInfoBlank, out SampleInfoCal sampleInfoCal,
                out SampleInfoQc sampleInfoQc, out SampleTracker sampleTracker, out SampleInjection sampleInjection);

            int injectionsPerLevel = NewSequenceModel.CalibInjectionsPerLevel;
            int count = NewSequenceModel.StartNumber;

            // An error raised mid-set does not stop that set's blank, standard and QC steps; it
            // only prevents the next set from starting.
            for (int i = 0; i < NewSequenceModel.CalibNumCalibSets && !sequenceDataResult.HasAnyError; i++)
            {
                sampleInfoBlank.AddCalBlank(sequenceDataResult, ref count, ref initialVial, ref blankVial);

                // The same SampleInfoCal serves every set, so with reuse each level returns to its
                // first vial in later sets.
                count = sampleInfoCal.AddLevelsForNone(sequenceDataResult, count, ref tempVial, ref initialVial, injectionsPerLevel,
                    NewSequenceModel.ReuseVialPosition);

                sampleInfoBlank.AddCalBlank(sequenceDataResult, ref count, ref initialVial, ref blankVial);
                // i == 0 marks the first set, the only one given QCs unless
                // AddQcSettingType.AfterEveryCalibration is chosen.
                count = sampleInfoQc.AddQcs(sequenceDataResult, SampleType.QC, ref count, ref blankVial, ref initialVial, i == 0);

                // NumSamples is split across sets, for example 7 over 2 sets gives 4 then 3.
                int samplesInSet = sampleTracker.GetNumberOfSamples();
                for (int j = 0; j < samplesInSet && !sequenceDataResult.HasAnyError; j++)
                {
                    sampleInjection.AddInjectionsPerSample(sequenceDataResult, ref tempVial, ref initialVial, ref count);
                }
            }

            return sequenceDataResult;
        }

        /// <summary>
        /// Every builder gets the same Samples list and firstVialPosition. The QC builder also gets
        /// the blank builder, so its QC blanks go through the same blankVial handling.
        /// </summary>
        private SequenceDataResult Initialize(string firstVialPosition,
            out SampleInfoBlank blankSampleInfo,
            out SampleInfoCal calSampleInfo,
            out SampleInfoQc qualitySampleInfo,
            out SampleTracker sampleTracker,
            out SampleInjection sampleInjection)
        {
            var sequenceDataResult = new SequenceDataResult
            {
                SequenceData = SequenceData
            };

            blankSampleInfo = new SampleInfoBlank(AutosamplerProvider, NewSequenceModel, SequenceData.Samples, firstVialPosition);
            calSampleInfo = new SampleInfoCal(AutosamplerProvider, NewSequenceModel, SequenceData.Samples, CalLevels,
                firstVialPosition);
            qualitySampleInfo = new SampleInfoQc(AutosamplerProvider, NewSequenceModel, SequenceData.Samples, QcLevels, blankSampleInfo,
                firstVialPosition);
            sampleTracker = new SampleTracker(NewSequenceModel.NumSamples, NewSequenceModel.CalibNumCalibSets);
            sampleInjection = new SampleInjection(AutosamplerProvider, NewSequenceModel, firstVialPosition);

            return sequenceDataResult;
        }
    }
}
