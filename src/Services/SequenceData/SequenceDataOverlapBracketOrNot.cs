/*
 * For each of CalibNumBrackets brackets, adds a blank, opening standards, a blank, QCs and that
 * bracket's share of unknown samples. A non-overlapped bracket then closes with a blank,
 * StdBracketEnd standards and a blank; an overlapped one does not. An overlapped sequence instead
 * ends with one extra blank, StdBracketStart group, blank after the loop. So two overlapped
 * brackets give standard groups open, open, final, while two non-overlapped brackets give open,
 * end, open, end. One sample list, row count and vial cursor pass through every builder in this
 * order.
 */
using System.Collections.Generic;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.Models.Sequence;
using BrimerelFisher.Xcalibur.Service.Contract;
using BrimerelFisher.Xcalibur.Sequence.Data;

namespace BrimerelFisher.Xcalibur.HomePage.Services.SequenceData
{
    /// <summary>
    /// Builds overlapped and non-overlapped bracket sequences; the two differ only in closing
    /// standards.
    /// </summary>
    internal class SequenceDataOverlapBracketOrNot : ISequenceDataPreparer
    {
        public SequenceDataOverlapBracketOrNot(IAutosamplerProvider autosamplerProvider,
            NewSequenceModel newSequenceModel, IList<IList<string>> levels)
        {
            NewSequenceModel = newSequenceModel;
            AutosamplerProvider = autosamplerProvider;

            // levels[0] is the calibration list and levels[1] the QC list; fewer than two lists
            // leaves both empty.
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

            // Created once per instance, so each Create call appends to this same sequence data.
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

            SequenceDataResult sequenceDataResult = Initialize(firstVialPosition, out SampleInfoBlank sampleInfoBlank,
                out SampleInfoCal sampleInfoCal, out SampleInfoQc sampleInfoQc, out SampleTracker sampleTracker,
                out SampleInjection sampleInjection);

            // The same per-level count is used for the opening, closing and final standard groups.
            int injectionsPerLevel = NewSequenceModel.CalibInjectionsPerLevel;
            int count = NewSequenceModel.StartNumber;

            // Both non-overlapped and overlapped brackets mark their opening standards as bracket
            // start.
            var openingStandardType = SampleType.StdBracketStart;

            // An error only stops further brackets from starting. The current bracket's remaining
            // steps and the final overlapped group still run.
            for (int i = 0; i < NewSequenceModel.CalibNumBrackets && !sequenceDataResult.HasAnyError; i++)
            {
                sampleInfoBlank.AddCalBlank(sequenceDataResult, ref count, ref initialVial, ref blankVial);

                // One SampleInfoCal instance serves every bracket, so with reuse each level keeps
                // its first vial for all later groups.
                count = sampleInfoCal.AddLevels(sequenceDataResult, openingStandardType, count, ref tempVial, ref initialVial, injectionsPerLevel,
                    NewSequenceModel.ReuseVialPosition);

                sampleInfoBlank.AddCalBlank(sequenceDataResult, ref count, ref initialVial, ref blankVial);
                // Only the first bracket gets QCs unless AfterEveryCalibration is chosen.
                count = sampleInfoQc.AddQcs(sequenceDataResult, SampleType.QC, ref count, ref blankVial, ref initialVial,i == 0);

                // Example: NumSamples 10 over 3 brackets gives 4, 3 and 3 samples.
                int samplesInBracket = sampleTracker.GetNumberOfSamples();
                for (int j = 0; j < samplesInBracket && !sequenceDataResult.HasAnyError; j++)
                {
                    // Passing true advances tempVial before each injection, but rows are still
                    // placed at initialVial.
                    sampleInjection.AddInjectionsPerSample(sequenceDataResult, ref tempVial,
                        ref initialVial, ref count, true);
                }

                // Overlapped brackets skip closing standards, so consecutive overlapped brackets
                // are separated only by the next opening group.
                if (NewSequenceModel.SelectedBracketType != BracketType.Overlapped)
                {
                    sampleInfoBlank.AddCalBlank(sequenceDataResult, ref count, ref initialVial, ref blankVial);
                    AddCalibrationLevelsEnd(sequenceDataResult, ref tempVial, ref initialVial, sampleInfoCal, injectionsPerLevel, ref count);

                    sampleInfoBlank.AddCalBlank(sequenceDataResult, ref count, ref initialVial, ref blankVial);
                }
            }

            // overlapped add last injections per level
            AddOverlapCalibrationLevels(sequenceDataResult, sampleInfoBlank, count, ref tempVial, ref initialVial, sampleInfoCal, injectionsPerLevel, ref blankVial);

            return sequenceDataResult;
        }

        /// <summary>
        /// Closing standards use the bracket-end type and reuse the same level-to-vial map, so with
        /// reuse they return to the opening vials.
        /// </summary>
        private void AddCalibrationLevelsEnd(
            SequenceDataResult sequenceDataResult,
            ref string tempVial, 
            ref string nextVial, 
            SampleInfoCal calSampleInfo,
            int injectionPerLevel, 
            ref int count)
        {
            // The advanced count goes back through ref, so the following blank continues the
            // numbering.
            count = calSampleInfo.AddLevels(
                sequenceDataResult, 
                SampleType.StdBracketEnd, 
                count, 
                ref tempVial,
                ref nextVial, 
                injectionPerLevel, 
                NewSequenceModel.ReuseVialPosition);
        }

        /// <summary>
        /// count arrives by value, so the numbers this final group uses are not passed back to
        /// Create, which adds nothing after it.
        /// </summary>
        private void AddOverlapCalibrationLevels(
            SequenceDataResult sequenceDataResult,
            SampleInfoBlank blankSampleInfo,
            int count, 
            ref string tempVial, 
            ref string nextVial, 
            SampleInfoCal calSampleInfo,
            int injectionPerLevel,
            ref string blankVial)
        {
            // Non-overlapped sequences already end with their StdBracketEnd group.
            if (NewSequenceModel.SelectedBracketType != BracketType.Overlapped)
            {
                return;
            }

            // Shares blankVial with every earlier blank, so with reuse the final blanks sit in the
            // same vial.
            blankSampleInfo.AddCalBlank(sequenceDataResult, ref count, ref nextVial, ref blankVial);

            // Typed StdBracketStart like the opening groups; with reuse, the shared map sends each
            // level back to its first vial.
            count = calSampleInfo.AddLevels(
                sequenceDataResult, 
                SampleType.StdBracketStart, 
                count, 
                ref tempVial,
                ref nextVial, 
                injectionPerLevel, 
                NewSequenceModel.ReuseVialPosition);

            blankSampleInfo.AddCalBlank(sequenceDataResult, ref count, ref nextVial, ref blankVial);
        }

        /// <summary>
        /// SampleTracker divides by CalibNumBrackets, so zero brackets throws here.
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
            sampleTracker = new SampleTracker(NewSequenceModel.NumSamples, NewSequenceModel.CalibNumBrackets);
            sampleInjection = new SampleInjection(AutosamplerProvider, NewSequenceModel, firstVialPosition);

            return sequenceDataResult;
        }
    }
}
