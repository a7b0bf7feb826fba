/*
 * Adds the unknown-sample rows for one sample, InjectionsPerSample of them, straight into the
 * result's sample list at the cursor vial. Without reuse, each injection moves the cursor to a new
 * vial. With reuse, all injections share one vial and the cursor advances once afterwards. The
 * loop ends early once the result reports any error.
 */
using BrimerelFisher.Xcalibur.HomePage.Models.Sequence;
using BrimerelFisher.Xcalibur.Service.Contract;
using BrimerelFisher.CommonCore.Data.Business;

namespace BrimerelFisher.Xcalibur.HomePage.Services.SequenceData
{
    internal class SampleInjection
    {
        private readonly IAutosamplerProvider _autosamplerProvider;
        private readonly string _firstVialPosition;
        private readonly NewSequenceModel _newSequenceModel;

        public SampleInjection(IAutosamplerProvider autosamplerProvider, NewSequenceModel newSequenceModel, string firstVialPosition)
        {
            _autosamplerProvider = autosamplerProvider;
            _newSequenceModel = newSequenceModel;
            _firstVialPosition = firstVialPosition;
        }

        /// <summary>
        /// getNewVialFirst advances tempVial, not nextNewVial, before each injection, so it does
        /// not change where rows are placed.
        /// </summary>
        public void AddInjectionsPerSample(SequenceDataResult sequenceDataResult, ref string tempVial, ref string nextNewVial, ref int count, bool getNewVialFirst = false)
        {
            for (int i = 0; i < _newSequenceModel.InjectionsPerSample && !sequenceDataResult.HasAnyError; i++)
            {
                if (getNewVialFirst)
                {
                    GetNextVial(_newSequenceModel.SelectedTrayName, ref tempVial);
                }

                if (sequenceDataResult.IsValidRow(nextNewVial))
                {
                    sequenceDataResult.SequenceData.Samples.Add(new SampleInfo(_newSequenceModel)
                        .Create(count++, nextNewVial, SampleType.Unknown, string.Empty,
                            _autosamplerProvider?.GetInjectionVolumeDefault()));
                }

                if (!_newSequenceModel.ReuseVialPosition)
                {
                    GetNextVial(_newSequenceModel.SelectedTrayName, ref nextNewVial);
                }
            }

            // Example: three injections with reuse at vial A1 give three rows at A1, then the
            // cursor moves to the vial after A1.
            if (_newSequenceModel.ReuseVialPosition)
            {
                GetNextVial(_newSequenceModel.SelectedTrayName, ref nextNewVial);
            }
        }

        /// <summary>
        /// An empty cursor stays empty, and wrapping to firstVialPosition empties it.
        /// </summary>
        private void GetNextVial(string selectedTrayName, ref string nextVial)
        {
            if (!string.IsNullOrEmpty(nextVial))
            {
                nextVial = _autosamplerProvider.GetNextAutosamplerVial(nextVial, selectedTrayName);

                if (nextVial == _firstVialPosition)
                {
                    nextVial = string.Empty;
                }
            }
        }
    }
}
