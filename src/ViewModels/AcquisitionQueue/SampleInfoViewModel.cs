/*
 * View model for the modeless sample information dialog. MEF shares a single instance of it.
 * LoadSampleInformation fills it from the acquisition manager and from the sequence file of the
 * selected tree node. HandleWindowDeactivated raises CloseModelessWindowRequested when the window
 * loses focus and IsPinDown is false, so an unpinned dialog closes itself.
 */
using System;
using System.ComponentModel.Composition;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.Xcalibur.Framework.UI.Dialog;
using BrimerelFisher.Xcalibur.Service.Contract;
using Brimerel.Xcalibur.Common.Models.SequenceData.Models;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.Xcalibur.Localization;

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.AcquisitionQueue
{
    [Export(typeof(SampleInfoViewModel))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    class SampleInfoViewModel : DisposableViewModel, IModelessWindowViewModel
    {
        private readonly IAcquisitionManager _acquisitionManager;
        
        private SampleInformationModel _sampleInformationModel;
        private string[] _userLabels;
        private string _sequenceFileName;
        private bool _isPinDown;

        public string Title { get; }

        public bool IsCloseAllowed { get; set; }

        public event EventHandler<EventArgs> CloseModelessWindowRequested;

        [ImportingConstructor]
        public SampleInfoViewModel(IAcquisitionManager acquisitionManager)
        {
            _acquisitionManager = acquisitionManager;
            Title = DialogStrings.SampleInfoDialogTitle;
            IsCloseAllowed = true;
            IsPinDown = false;
        }

        public SampleInformationModel SampleInformation
        {
            get => _sampleInformationModel;
            set => SetProperty(ref _sampleInformationModel, value);
        }

        public string[] UserLabels
        {
            get => _userLabels;
            set => SetProperty(ref _userLabels, value);
        }

        public string SequenceFileName
        {
            get => _sequenceFileName;
            set => SetProperty(ref _sequenceFileName, value);
        }

        public bool IsPinDown
        {
            get => _isPinDown;
            set => SetProperty(ref _isPinDown, value);
        }

        /// <summary>
        /// Expects the node's Sample to be non-null, so it must be called only for sample nodes;
        /// AcquisitionQueueViewModel makes sure of this. Blocks on the manager call until the
        /// sample details arrive.
        /// </summary>
        public void LoadSampleInformation(RunSequenceItemsViewModel selectedSample)
        {
            Guid sequenceId = selectedSample.SequenceId;
            Guid sampleId = selectedSample.Sample.Id;
            SequenceFileName = selectedSample.WorkingSequenceFullFileName;

            // When the manager returns null, SampleInformation gets an empty model, and UserLabels
            // and SequenceFileName keep their current values.
            var sample = _acquisitionManager.GetSampleInformation(sequenceId, sampleId).Result;
            if (sample != null)
            {
                var reader = SequenceFileReaderFactory.ReadFile(SequenceFileName);
                // If the sequence file cannot be opened or has an error, UserLabels keeps the
                // labels from the previous load while SampleInformation still changes.
                if (reader.IsOpen && !reader.IsError)
                {
                    UserLabels = reader.Info.UserLabel;
                }
                SampleInformation = sample;
            }
            else
            {
                SampleInformation = new SampleInformationModel();
            }
        }

        public void HandleWindowDeactivated(object sender, EventArgs e)
        {
            // While pinned, losing focus leaves the window open. Unpinned, it asks whoever handles
            // the event to close it.
            if (!IsPinDown)
            {
                RaiseCloseDialogRequested();
            }
        }

        private void RaiseCloseDialogRequested()
        {
            CloseModelessWindowRequested?.Invoke(this, new EventArgs());
        }
    }
}
