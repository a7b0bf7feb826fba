/*
 * Adds blank rows for the calibration and QC sections to the shared sample list, and each kind is
 * gated by its own model flag. Vials come from the caller's next-vial cursor. With
 * ReuseVialPosition, the first blank claims a vial into blankVial and every later blank given that
 * same variable uses it again. Otherwise each blank consumes the next vial. The count, the cursor
 * and blankVial belong to the caller and are passed by ref, so the other builders see every
 * advance.
 */
using System.Collections.Generic;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.Xcalibur.HomePage.Models.Sequence;
using BrimerelFisher.Xcalibur.Service.Contract;

namespace BrimerelFisher.Xcalibur.HomePage.Services.SequenceData
{
    internal class SampleInfoBlank
    {
        private readonly IAutosamplerProvider _autosamplerProvider;
        private readonly string _firstVialPosition;
        private readonly NewSequenceModel _newSequenceModel;
        private readonly IList<SampleInformation> _samples;

        public SampleInfoBlank(
            IAutosamplerProvider autosamplerProvider,
            NewSequenceModel newSequenceModel,
            IList<SampleInformation> samples, string firstVialPosition)
        {
            _autosamplerProvider = autosamplerProvider;
            _newSequenceModel = newSequenceModel;
            _samples = samples;
            _firstVialPosition = firstVialPosition;
        }

        /// <summary>
        /// Does nothing unless CalibAddBlanks is set. When a row is added, count is incremented for
        /// the next row.
        /// </summary>
        public void AddCalBlank(SequenceDataResult sequenceDataResult, ref int count, ref string nextNewVial, ref string blankVial)
        {
            if (_newSequenceModel.CalibAddBlanks)
            {
                string vial;

                if (_newSequenceModel.ReuseVialPosition)
                {
                    // Under reuse, only the first blank claims a vial and advances the cursor;
                    // later blanks leave the cursor alone.
                    if (string.IsNullOrEmpty(blankVial))
                    {
                        blankVial = nextNewVial;
                        GetNextVial(_newSequenceModel.SelectedTrayName, ref nextNewVial);
                    }

                    vial = blankVial;
                }
                else
                {
                    vial = nextNewVial;
                    GetNextVial(_newSequenceModel.SelectedTrayName, ref nextNewVial);
                }

                // A rejected vial adds no row and uses no count, but the cursor has already moved
                // past it.
                if (sequenceDataResult.IsValidRow(vial))
                {
                    _samples.Add(new SampleInfo(_newSequenceModel).Create(count++, vial, SampleType.Blank, null, _autosamplerProvider?.GetInjectionVolumeDefault()));
                }
            }
        }

        /// <summary>
        /// Same steps as AddCalBlank, but gated by QualityAddBlanks. With reuse it uses the
        /// calibration blank vial whenever the caller passes the same blankVial.
        /// </summary>
        public void AddQcBlank(SequenceDataResult sequenceDataResult, ref int count, ref string nextNewVial, ref string blankVial)
        {
            if (_newSequenceModel.QualityAddBlanks)
            {
                string vial;

                if (_newSequenceModel.ReuseVialPosition)
                {
                    if (string.IsNullOrEmpty(blankVial))
                    {
                        blankVial = nextNewVial;
                        GetNextVial(_newSequenceModel.SelectedTrayName, ref nextNewVial);
                    }

                    vial = blankVial;
                }
                else
                {
                    vial = nextNewVial;
                    GetNextVial(_newSequenceModel.SelectedTrayName, ref nextNewVial);
                }

                if (sequenceDataResult.IsValidRow(vial))
                {
                    _samples.Add(new SampleInfo(_newSequenceModel).Create(count++, vial, SampleType.Blank, null, _autosamplerProvider?.GetInjectionVolumeDefault()));
                }
            }
        }

        /// <summary>
        /// Asks the provider for the vial after nextVial on the tray. An empty cursor is left
        /// empty. Arriving back at firstVialPosition also empties the cursor, so every later call
        /// keeps it empty.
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
