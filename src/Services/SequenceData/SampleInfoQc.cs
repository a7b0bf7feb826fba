/*
 * Adds one QC row per level in its list to the shared sample list, then a QC blank through the
 * SampleInfoBlank it was given. Nothing is added unless QualityAddQCs is set. Even then, QCs are
 * added only on the isFirst call, or on every call with AfterEveryCalibration. Vials are chosen as
 * in the calibration builder: a new vial per row, or with reuse a per-level map. This map is
 * separate from the calibration one, so QC levels get their own vials.
 */
using System.Collections.Generic;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.Xcalibur.HomePage.Models.Sequence;
using BrimerelFisher.Xcalibur.HomePage.ViewModels.Sequence;
using BrimerelFisher.Xcalibur.Service.Contract;

namespace BrimerelFisher.Xcalibur.HomePage.Services.SequenceData
{
    internal class SampleInfoQc
    {
        private readonly IAutosamplerProvider _autosamplerProvider;
        private readonly SampleInfoBlank _blankSampleInfo;
        private readonly string _firstVialPosition;
        private readonly IList<string> _levels;
        private readonly NewSequenceModel _newSequenceModel;
        private readonly IList<SampleInformation> _samples;
        /// <summary>
        /// Maps each QC level to its vial and is kept across calls, so repeated QC groups return to
        /// the same vials under reuse.
        /// </summary>
        private readonly Dictionary<string, string> _vialsMap;

        public SampleInfoQc(
            IAutosamplerProvider autosamplerProvider,
            NewSequenceModel newSequenceModel,
            IList<SampleInformation> samples, IList<string> levels,
            SampleInfoBlank sampleInfoBlank,
            string firstVialPosition)
        {
            _autosamplerProvider = autosamplerProvider;
            _newSequenceModel = newSequenceModel;
            _samples = samples;
            _levels = levels;
            _blankSampleInfo = sampleInfoBlank;
            _vialsMap = new Dictionary<string, string>();
            _firstVialPosition = firstVialPosition;
        }

        /// <summary>
        /// count is updated through ref and also returned. When nothing is added, both equal the
        /// input.
        /// </summary>
        public int AddQcs(
            SequenceDataResult sequenceDataResult, 
            SampleType sampleType, 
            ref int count,
            ref string blankVial,
            ref string nextNewVial, 
            bool isFirst)
        {
            if (_newSequenceModel.QualityAddQCs)
            {
                // With any setting other than AfterEveryCalibration, only the call with isFirst
                // true adds QCs, for example one QC group across three calibration sets.
                if (isFirst || _newSequenceModel.QualityAddQcSetting == AddQcSettingType.AfterEveryCalibration)
                {
                    foreach (string level in _levels)
                    {
                        string vial;

                        if (_newSequenceModel.ReuseVialPosition)
                        {
                            LookupOrGenerate(out vial, ref nextNewVial, level);
                        }
                        else
                        {
                            vial = nextNewVial;
                            GetNextVial(_newSequenceModel.SelectedTrayName, ref nextNewVial);
                        }
                        
                        // A rejected vial skips only that QC; the other levels are still tried.
                        if(sequenceDataResult.IsValidRow(vial))
                        {
                            _samples.Add(new SampleInfo(_newSequenceModel).Create(count++, vial, sampleType, level, _autosamplerProvider?.GetInjectionVolumeDefault()));
                        }
                    }

                    // The QC blank follows only when this call went through the QC levels.
                    _blankSampleInfo.AddQcBlank(sequenceDataResult, ref count, ref nextNewVial, ref blankVial);
                }
            }

            return count;
        }

        /// <summary>
        /// A hit keeps the cursor where it is. A miss takes the cursor, records it when it is
        /// nonempty, and advances it.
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
