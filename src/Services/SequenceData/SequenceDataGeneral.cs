/*
 * Builds the sample rows of a new sequence from a NewSequenceModel and returns them in a
 * SequenceDataResult. Create takes one of two paths. When the model lists vial positions, each
 * listed vial gets the model's number of injection rows. Otherwise rows are generated from a start
 * vial: SampleInfoQc adds QC rows first, then SampleInjection adds rows for each sample. Both
 * paths write into the one ISequenceData made in the constructor, and both stop once the result
 * reports an error such as a missing vial or the row limit.
 */
using System.Collections.Generic;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.Models.Sequence;
using BrimerelFisher.Xcalibur.Sequence.Data;
using BrimerelFisher.Xcalibur.Service.Contract;

namespace BrimerelFisher.Xcalibur.HomePage.Services.SequenceData
{
    internal class SequenceDataGeneral : ISequenceDataPreparer
    {
        public SequenceDataGeneral(
            IAutosamplerProvider autosamplerProvider,
            NewSequenceModel newSequenceModel,
            IList<IList<string>> levels)
        {
            NewSequenceModel = newSequenceModel;
            AutosamplerProvider = autosamplerProvider;
            // Only the second list in levels is used as the QC levels. For example, levels = [[x],
            // [L1, L2], [y]] gives QcLevels = [L1, L2]. With null or fewer than two lists, the QC
            // level list is empty.
            QcLevels = levels != null && levels.Count >= 2 ? levels[1] : new List<string>();
            // The sequence is created once here and shared by every Create call, so a second
            // Create on the same instance appends rows to the same Samples list.
            SequenceData = SequenceFactory.Instance.CreateSequenceData();
            // Without a model, bracket and tray stay unset, and Create later returns a result
            // whose SequenceData is not assigned.
            if (NewSequenceModel != null)
            {
                SequenceData.Info.Bracket = NewSequenceModel.SelectedBracketType;
                SequenceData.Info.TrayConfiguration = newSequenceModel.SelectedTrayName;
            }
        }

        private IAutosamplerProvider AutosamplerProvider { get; }

        private NewSequenceModel NewSequenceModel { get; }

        private ISequenceData SequenceData { get; }

        private IList<string> QcLevels { get; }

        public SequenceDataResult Create(string firstVialPosition)
        {
            if (NewSequenceModel == null)
            {
                return new SequenceDataResult();
            }

            // Row numbering starts at StartNumber and is carried through every helper, so numbers
            // stay consecutive across QC and sample rows.
            int count = NewSequenceModel.StartNumber;

            // A non-empty vial selection takes precedence; on that path firstVialPosition is not
            // used and only the listed positions appear.
            if (NewSequenceModel.IsVialSelectEmpty == false)
            {
                return CreateSequenceDataForVialList(count);
            }

            return CreateSequenceData(firstVialPosition, count);
        }

        private SequenceDataResult CreateSequenceData(string firstVialPosition, int count)
        {
            // Generated rows begin at InitialVialPosition; the helpers advance nextVial by ref, so
            // each one continues from where the previous one stopped.
            string nextVial = NewSequenceModel.InitialVialPosition;

            // temp and blankVial are ref slots that the helpers read and update; the same temp is
            // passed to every AddInjectionsPerSample call in the loop below.
            string temp = string.Empty;
            string blankVial = string.Empty;

            SampleInfoQc qualitySampleInfo;
            SampleInjection sampleInjection;
            SequenceDataResult result = Initialize(firstVialPosition, out qualitySampleInfo, out sampleInjection);

            int numSamples = NewSequenceModel.NumSamples;

            // QC rows go in before any sample rows, and the returned number becomes the first row
            // number for the sample loop.
            count = qualitySampleInfo.AddQcs(result, SampleType.QC, ref count, ref blankVial, ref nextVial, true);

            // Once any error flag is set, the remaining samples are skipped, but rows already
            // added stay in the result.
            for (int sample = 0; sample < numSamples && result.HasAnyError == false; sample++)
            {
                sampleInjection.AddInjectionsPerSample(result, ref temp, ref nextVial, ref count, false);
            }

            return result;
        }

        private SequenceDataResult CreateSequenceDataForVialList(int count)
        {
            SequenceDataResult result = new SequenceDataResult {
                SequenceData = SequenceData,
            };
            int numVials = NewSequenceModel.VialPositions.Count;
            SampleType sampleType = SampleType.Unknown;
            // Rows are grouped by vial. With vials [A, B], two injections per sample and
            // StartNumber 5, the rows are 5:A, 6:A, 7:B, 8:B.
            for (int nIdx = 0; nIdx < numVials && result.HasAnyError == false; ++nIdx)
            {
                string nextVial = NewSequenceModel.VialPositions[nIdx];
                for (int i = 0; i < NewSequenceModel.InjectionsPerSample && result.HasAnyError == false; i++)
                {
                    // A rejected row is not added and uses no number; IsValidRow also records the
                    // error that ends both loops.
                    if (result.IsValidRow(nextVial))
                    {
                        // The injection volume is the autosampler default, or null when there is
                        // no provider; every row here is typed Unknown.
                        result.SequenceData.Samples.Add(new SampleInfo(NewSequenceModel).Create(
                                count++, nextVial, sampleType, string.Empty, AutosamplerProvider?.GetInjectionVolumeDefault()));
                    }
                }
            }

            return result;
        }

        private SequenceDataResult Initialize(string firstVialPosition, out SampleInfoQc qualitySampleInfo, out SampleInjection sampleInjection)
        {
            SequenceDataResult result = new SequenceDataResult
            {
                SequenceData = SequenceData
            };
            // The blank helper is given only to the QC helper. The blank and QC helpers write into
            // the same Samples list the result exposes, and all three helpers share the provider,
            // the model and firstVialPosition.
            var sampleInfoBlank = new SampleInfoBlank(AutosamplerProvider, NewSequenceModel, SequenceData.Samples, firstVialPosition);
            qualitySampleInfo = new SampleInfoQc(AutosamplerProvider, NewSequenceModel, SequenceData.Samples, QcLevels, sampleInfoBlank, firstVialPosition);
            sampleInjection = new SampleInjection(AutosamplerProvider, NewSequenceModel, firstVialPosition);
            return result;
        }
    }
}
