/*
 * Builds an open-bracket sequence: blank, opening standards, blank, QCs, then every unknown
 * sample. If the per-level injection split leaves a second half, it then adds blank, closing
 * standards, blank. InjectionTracker splits CalibInjectionsPerLevel, so 3 gives two injections per
 * level before the samples and one after. Both standard groups are typed StdBracketStart and come
 * from one SampleInfoCal, so with reuse the closing group returns to the opening vials. One count
 * and one vial cursor pass through every builder in that order.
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
    internal class SequenceDataOpenBracket : ISequenceDataPreparer
    {
        public SequenceDataOpenBracket(IAutosamplerProvider autosamplerProvider,
            NewSequenceModel newSequenceModel, IList<IList<string>> levels)
        {
            NewSequenceModel = newSequenceModel;
            AutosamplerProvider = autosamplerProvider;

            // levels[0] are the calibration levels and levels[1] the QC levels; fewer than two
            // lists leaves both empty.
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

            SequenceData = SequenceFactory.Instance.CreateSequenceData();
            ((ISequenceInfoEdit)SequenceData.Info).Bracket = NewSequenceModel.SelectedBracketType;
            ((ISequenceInfoEdit)SequenceData.Info).TrayConfiguration = newSequenceModel.SelectedTrayName;
        }

        private IAutosamplerProvider AutosamplerProvider { get; }

        private NewSequenceModel NewSequenceModel { get; }

        private ISequenceData SequenceData { get; }

        private IList<string> CalLevels { get; }

        private IList<string> QcLevels { get; }

        /// <summary>
        /// Rows are placed from initialVial, the running cursor; tempVial only collects the last
        /// vial a builder used.
        /// </summary>
        public SequenceDataResult Create(string firstVialPosition)
        {
            string initialVial = NewSequenceModel.InitialVialPosition;
            string tempVial = string.Empty;
            string blankVial = string.Empty;

            SequenceDataResult sequenceDataResult = Initialize(firstVialPosition, out SampleInfoBlank sampleInfoBlank, out SampleInfoCal sampleInfoCal,
                out SampleInfoQc sampleInfoQc, out InjectionTracker injectionTracker, out SampleInjection sampleInjection);

            int count = NewSequenceModel.StartNumber;
            // All samples go in one block between the two standard groups, with no split into
            // sets.
            int samples = NewSequenceModel.NumSamples;
            SampleType standardType = SampleType.StdBracketStart;

            sampleInfoBlank.AddCalBlank(sequenceDataResult, ref count, ref initialVial, ref blankVial);
            count = sampleInfoCal.AddLevels(sequenceDataResult, standardType, count, ref tempVial, ref initialVial, injectionTracker.InjectionsBracket1, NewSequenceModel.ReuseVialPosition);

            sampleInfoBlank.AddCalBlank(sequenceDataResult, ref count, ref initialVial, ref blankVial);
            // isFirst is true, so QCs are added exactly once whatever the AddQcSetting is.
            count = sampleInfoQc.AddQcs(sequenceDataResult, SampleType.QC, ref count, ref blankVial, ref initialVial, true);

            // Stops once the result reports an error, but the steps after the loop still run.
            for (int i = 0; i < samples && !sequenceDataResult.HasAnyError; i++)
            {
                sampleInjection.AddInjectionsPerSample(sequenceDataResult, ref tempVial, ref initialVial, ref count);
            }

            // With one injection per level the second half is zero, so no closing standards or
            // trailing blanks are added.
            if (!injectionTracker.HasInjectionsBracket2)
            {
                return sequenceDataResult;
            }

            sampleInfoBlank.AddCalBlank(sequenceDataResult, ref count, ref initialVial, ref blankVial);
            count = sampleInfoCal.AddLevels(sequenceDataResult, standardType, count, ref tempVial, ref initialVial, injectionTracker.InjectionsBracket2, NewSequenceModel.ReuseVialPosition);

            sampleInfoBlank.AddCalBlank(sequenceDataResult, ref count, ref initialVial, ref blankVial);

            return sequenceDataResult;
        }

        private SequenceDataResult Initialize(string firstVialPosition,
            out SampleInfoBlank blankSampleInfo,
            out SampleInfoCal calSampleInfo,
            out SampleInfoQc qualitySampleInfo,
            out InjectionTracker injectionTracker,
            out SampleInjection sampleInjection)
        {
            var sequenceDataResult = new SequenceDataResult
            {
                SequenceData = SequenceData
            };

            blankSampleInfo = new SampleInfoBlank(AutosamplerProvider, NewSequenceModel, SequenceData.Samples, firstVialPosition);
            calSampleInfo = new SampleInfoCal(AutosamplerProvider, NewSequenceModel, SequenceData.Samples, CalLevels, firstVialPosition);
            qualitySampleInfo = new SampleInfoQc(AutosamplerProvider, NewSequenceModel, SequenceData.Samples, QcLevels, blankSampleInfo,
                firstVialPosition);
            // Takes the raw per-level count; Create uses its two halves instead of
            // CalibInjectionsPerLevel.
            injectionTracker = new InjectionTracker(NewSequenceModel.CalibInjectionsPerLevel);
            sampleInjection = new SampleInjection(AutosamplerProvider, NewSequenceModel, firstVialPosition);

            return sequenceDataResult;
        }
    }
}
