/*
 * Builds the rows of a new sequence from a NewSequenceModel. The model's file name is normalized
 * first. Then one of four generator classes is picked and given the autosampler provider, the
 * model and the processing method's levels. Calibration standards with an empty vial selection use
 * a bracket-specific generator; every other case uses the general one.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.Models.Sequence;
using BrimerelFisher.Xcalibur.HomePage.Services.SequenceData;
using BrimerelFisher.Xcalibur.Service.Contract;

namespace BrimerelFisher.Xcalibur.HomePage.Services
{
    [Export(typeof(ISequenceProvider))]
    class SequenceProvider : ISequenceProvider
    {
        private readonly IAutosamplerProvider _autosamplerProvider;

        private readonly IProcessingMethodProvider _processingMethodProvider;

        [ImportingConstructor]
        public SequenceProvider(IAutosamplerProvider autosamplerProvider, IProcessingMethodProvider processingMethodProvider)
        {
            _autosamplerProvider = autosamplerProvider;
            _processingMethodProvider = processingMethodProvider;
        }

        public SequenceDataResult CreateSequenceData(NewSequenceModel newSequenceModel, string firstVialPosition)
        {
            var model = newSequenceModel;
            Prepare(model);
            // With standards added and no vial selected, an Open bracket goes to
            // SequenceDataOpenBracket. Without standards, the general generator is used whatever
            // the bracket type.
            if (!(model.CalibAddStandards && model.IsVialSelectEmpty))
            {
                return new SequenceDataGeneral(_autosamplerProvider, model, GetLevels(model)).Create(firstVialPosition);
            }
            switch (newSequenceModel.SelectedBracketType)
            {
                case BrimerelFisher.CommonCore.Data.Business.BracketType.Overlapped:
                case BrimerelFisher.CommonCore.Data.Business.BracketType.NonOverlapped:
                    return new SequenceDataOverlapBracketOrNot(_autosamplerProvider, model, GetLevels(model)).Create(
                        firstVialPosition);
                case BrimerelFisher.CommonCore.Data.Business.BracketType.Open:
                    return new SequenceDataOpenBracket(_autosamplerProvider, model, GetLevels(model)).Create(firstVialPosition);
                default:
                    return new SequenceDataNoneBracket(_autosamplerProvider, model, GetLevels(model)).Create(firstVialPosition);
            }
        }

        private IList<IList<string>> GetLevels(NewSequenceModel newSequenceModel)
        {
            IList<IList<string>> levels = new List<IList<string>>();
            // Levels are read from the processing method only when standards or QCs are added;
            // otherwise the generators get an empty list.
            if (newSequenceModel.CalibAddStandards || newSequenceModel.QualityAddQCs)
            {
                levels = _processingMethodProvider.GetLevels(newSequenceModel.ProcessingMethod);
            }

            return levels;
        }

        private void Prepare(NewSequenceModel newSequenceModel)
        {
            // A base name with a backslash is split: C:\Data\Run sets DataPathName to C:\Data if
            // it was empty and leaves BaseFileName as Run. A DataPathName that is already set is
            // kept, but the directory is still stripped from the name.
            if (!newSequenceModel.BaseFileName.Contains(@"\"))
            {
                return;
            }

            if (string.IsNullOrEmpty(newSequenceModel.DataPathName))
            {
                newSequenceModel.DataPathName = Path.GetDirectoryName(newSequenceModel.BaseFileName);
            }

            newSequenceModel.BaseFileName = Path.GetFileName(newSequenceModel.BaseFileName);
        }
    }
}
