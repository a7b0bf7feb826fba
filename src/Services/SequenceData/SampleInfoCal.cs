/*
 * Adds calibration standard rows to the shared sample list, injPerLevel of them for each level
 * given at construction. Each injection takes the caller's next vial unless reuse is on. With
 * reuse, a level-to-vial map held by this instance gives every injection of a level, in this and
 * later calls, the same vial. AddLevels stops at the first rejected row and gives every row the
 * same type. AddLevelsForNone skips rejected rows, types the first added row StdClbr and the rest
 * StdBracket. Both take count by value and return it advanced.
 */
using System.Collections.Generic;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.Xcalibur.HomePage.Models.Sequence;
using BrimerelFisher.Xcalibur.Service.Contract;

namespace BrimerelFisher.Xcalibur.HomePage.Services.SequenceData
{
    internal class SampleInfoCal
    {
        private readonly IAutosamplerProvider _autosamplerProvider;
        private readonly string _firstVialPosition;
        private readonly IList<string> _levels;
        private readonly NewSequenceModel _newSequenceModel;
        private readonly IList<SampleInformation> _samples;
        /// <summary>
        /// Lives as long as this instance, so later calls on the same object find the vials chosen
        /// by the first call.
        /// </summary>
        private readonly Dictionary<string, string> _vialsMap;

        public SampleInfoCal(
            IAutosamplerProvider autosamplerProvider,
            NewSequenceModel newSequenceModel,
            IList<SampleInformation> samples, IList<string> levels,
            string firstVialPosition)
        {
            _autosamplerProvider = autosamplerProvider;
            _newSequenceModel = newSequenceModel;
            _samples = samples;
            _levels = levels;
            _vialsMap = new Dictionary<string, string>();
            _firstVialPosition = firstVialPosition;
        }

        /// <summary>
        /// tempVial is left holding the vial of the last injection tried.
        /// </summary>
        public int AddLevels(
            SequenceDataResult sequenceDataResult,
            SampleType sampleType, 
            int count, 
            ref string tempVial, 
            ref string nextNewVial,
            int injPerLevel, 
            bool reuseVial)
        {
            bool skipLevel = false;

            foreach (string level in _levels)
            {
                // Once a row is rejected, the remaining levels are skipped; the inner break on its
                // own would only end the current level.
                if (skipLevel) break;

                for (int i = 0; i < injPerLevel; i++)
                {
                    if (reuseVial)
                    {
                        LookupOrGenerate(out tempVial, ref nextNewVial, level);
                    }
                    else
                    {
                        tempVial = nextNewVial;
                        GetNextVial(_newSequenceModel.SelectedTrayName, ref nextNewVial);
                    }
                    
                    // an error happened. no need to continue.
                    if (sequenceDataResult.IsValidRow(tempVial))
                    {
                        _samples.Add(new SampleInfo(_newSequenceModel).Create(count++, tempVial, sampleType, level, _autosamplerProvider?.GetInjectionVolumeDefault()));
                    }
                    else
                    {
                        skipLevel = true;
                        break;
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Example: levels A and B with two injections each give a StdClbr row first, then
        /// StdBracket for the other three rows.
        /// </summary>
        public int AddLevelsForNone(
            SequenceDataResult sequenceDataResult, 
            int count, 
            ref string tempVial, 
            ref string nextNewVial,
            int injPerLevel, 
            bool reuseVial)
        {
            bool first = true;
            
            foreach (string level in _levels)
            {
                for (int i = 0; i < injPerLevel; i++)
                {
                    if (reuseVial)
                    {
                        LookupOrGenerate(out tempVial, ref nextNewVial, level);
                    }
                    else
                    {
                        tempVial = nextNewVial;
                        GetNextVial(_newSequenceModel.SelectedTrayName, ref nextNewVial);
                    }

                    SampleType sampleType = first ? SampleType.StdClbr : SampleType.StdBracket;

                    if (sequenceDataResult.IsValidRow(tempVial))
                    {
                        _samples.Add(new SampleInfo(_newSequenceModel).Create(count++, tempVial, sampleType, level, _autosamplerProvider?.GetInjectionVolumeDefault()));
                        // first flips only after a row is added, so if the first vial is rejected,
                        // the next added row is still StdClbr.
                        first = false;
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// A map hit returns the stored vial without moving the cursor. A miss takes the cursor and
        /// records it only when it is nonempty, then advances the cursor. A level met with an empty
        /// cursor therefore misses again next time.
        /// </summary>
        private void LookupOrGenerate(out string resultVial, ref string nextNewVial, string currentLevel)
        {
            if (!_vialsMap.TryGetValue(currentLevel, out resultVial))
            {
                resultVial = nextNewVial;
                if (!string.IsNullOrEmpty(resultVial))
                {
                    _vialsMap.Add(currentLevel, resultVial);
                }

                GetNextVial(_newSequenceModel.SelectedTrayName, ref nextNewVial);
            }
        }

        /// <summary>
        /// Advances through the provider and empties the cursor when it wraps to firstVialPosition;
        /// an empty cursor stays empty.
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
