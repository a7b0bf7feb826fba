using System.Collections.Generic;

namespace BrimerelFisher.Xcalibur.HomePage.Models.Sequence
{
    using BrimerelFisher.CommonCore.Data.Business;
    using BrimerelFisher.Xcalibur.HomePage.ViewModels.Sequence;

    /// <summary>
    /// The model for the new sequence wizard.  This is going to be used during startup of a new
    /// sequence wizard so it should never be null and will need to default to something for its settings 
    /// </summary>
    internal class NewSequenceModel
    {
        /// <summary>
        /// The construction initialization
        /// </summary>
        public NewSequenceModel()
        {
            // setup the defaults for everything
            this.BaseFileName = string.Empty;
            // Every string starts empty rather than null, so the wizard can bind to it straight
            // away.
            this.DataPathName = string.Empty;
            this.InstrumentMethod = string.Empty;
            this.ProcessingMethod = string.Empty;
            this.CalibrationFile = string.Empty;
            this.BaseSampleId = string.Empty;
            this.InitialVialPosition = string.Empty;
            this.SelectedTrayName = string.Empty;
            // An index of -1 means no tray is selected yet.
            this.SelectedTrayIndex = -1;
            // Sample numbering starts at 1, with one sample and one injection per sample, so a new
            // sequence has at least one row.
            this.StartNumber = 1;
            this.NumSamples = 1;
            this.InjectionsPerSample = 1;
            this.ReuseVialPosition = true;
            this.SelectedBracketType = BracketType.Open;

            // calibration stuff
            this.CalibNumCalibSets = 1;
            // One calibration set with one bracket and one injection per level is the smallest
            // calibration the wizard can add.
            this.CalibNumBrackets = 1;
            this.CalibInjectionsPerLevel = 1;
            this.CalibFillInSampleIdForStandards = true;

            // quality stuff
            this.QualityAddQcSetting = AddQcSettingType.AfterFirstCalibrationOnly;
            this.QualityFillInSampleIdForQCs = true;

            // other stuff
            this.IsVialSelectEmpty = true; // always start this way
        }

        #region Base Settings

        /// <summary>
        /// Gets or sets the base name of the sequence rows
        /// </summary>
        public string BaseFileName { get; set; }

        /// <summary>
        /// Gets or sets the base name of the sample
        /// </summary>
        public string BaseSampleId { get; set; }

        /// <summary>
        /// Gets or sets the name of the calibration file to be used
        /// </summary>
        public string CalibrationFile { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to add blanks to the sequence
        /// </summary>
        public bool CalibAddBlanks { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to add standards to the sequence
        /// </summary>
        public bool CalibAddStandards { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to fill in the standard sample id on all rows.
        /// </summary>
        public bool CalibFillInSampleIdForStandards { get; set; }

        /// <summary>
        /// Gets or sets the number of injections to add per calibration level
        /// </summary>
        public int CalibInjectionsPerLevel { get; set; }

        /// <summary>
        /// Gets or sets the number of brackets to add per calibration set
        /// </summary>
        public int CalibNumBrackets { get; set; }

        /// <summary>
        /// Gets or sets the number of calibration sets to add
        /// </summary>
        public int CalibNumCalibSets { get; set; }

        /// <summary>
        /// Gets or sets the initial vial position
        /// </summary>
        public string InitialVialPosition { get; set; }

        /// <summary>
        /// Gets or sets the number of injections per sample number
        /// </summary>
        public int InjectionsPerSample { get; set; }

        /// <summary>
        /// Gets or sets the instrument method
        /// </summary>
        public string InstrumentMethod { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the vial selection is empty
        /// </summary>
        public bool IsVialSelectEmpty { get; set; }

        /// <summary>
        /// This property is never set here, so it starts false.
        /// </summary>
        public bool NotSetSampleId { get; set; }

        /// <summary>
        /// Gets or sets the number of samples to add to the sequence
        /// </summary>
        public int NumSamples { get; set; }

        /// <summary>
        /// Gets or sets the data folder that the raw file is saved to
        /// </summary>
        public string DataPathName { get; set; }

        /// <summary>
        /// Gets or sets the processing method
        /// </summary>
        public string ProcessingMethod { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to add blanks to the sequence
        /// </summary>
        public bool QualityAddBlanks { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the sequence has QCs
        /// </summary>
        public bool QualityAddQCs { get; set; }

        /// <summary>
        /// Gets or sets an indicator as to when to add QC samples to the sequence
        /// </summary>
        public AddQcSettingType QualityAddQcSetting { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to fill in all QC samples with the QC Sample Id name
        /// </summary>
        public bool QualityFillInSampleIdForQCs { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to reuse vial positions
        /// </summary>
        public bool ReuseVialPosition { get; set; }

        /// <summary>
        /// Gets or sets the selected bracket type
        /// </summary>
        public BracketType SelectedBracketType { get; set; }

        /// <summary>
        /// Gets or sets the index of the selected tray
        /// </summary>
        public int SelectedTrayIndex { get; set; }

        /// <summary>
        /// Gets or sets the name of the selected tray
        /// </summary>
        public string SelectedTrayName { get; set; }

        /// <summary>
        /// Gets or sets the initial number to use in the sample file name
        /// </summary>
        public int StartNumber { get; set; }

        /// <summary>
        /// Gets or sets the complete list of non-blank vial positions
        /// </summary>
        public IList<string> VialPositions { get; set; }

        #endregion
    }
}
