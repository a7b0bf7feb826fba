using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.UXLibrary.Common.Services;
using BrimerelFisher.Xcalibur.Localization;

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.Sequence
{
    /// <summary>
    /// The fill down dialog: the columns whose value the source row hands down and the last row
    /// it goes to (row numbers are 1-based). A new instance is made for each showing.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class FillDownDialogViewModel : ViewModelBase, IWindowViewModel
    {
        private const string LevelField = "Level";

        private const string GhCardPositionField = "GhCardPosition";

        private int _endRow;
        private bool _isGatesHeadConfig;
        private bool _isLevelEnabled = true;

        public FillDownDialogViewModel()
        {
            Fields = new ObservableCollection<FillDownField>(new[]
            {
                new FillDownField("SampleType", SampleColumns.SampleType), new FillDownField("FileName", SampleColumns.FileName),
                new FillDownField("SampleId", SampleColumns.SampleId), new FillDownField("Path", SampleColumns.Path),
                new FillDownField("InstMeth", SampleColumns.InstMeth), new FillDownField("ProcMeth", SampleColumns.ProcMeth),
                new FillDownField("CalibrationFile", SampleColumns.CalibrationFile), new FillDownField("Position", SampleColumns.Position),
                new FillDownField("InjVol", SampleColumns.InjVol), new FillDownField(LevelField, SampleColumns.Level),
                new FillDownField("SampleWeight", SampleColumns.SampleWeight), new FillDownField("SampleVolume", SampleColumns.SampleVolumn),
                new FillDownField("IstdAmount", SampleColumns.IstdAmount), new FillDownField("DilutionFactor", SampleColumns.DilutionFactor),
                new FillDownField("UserLabel1", SampleColumns.UserLabel1), new FillDownField("UserLabel2", SampleColumns.UserLabel2),
                new FillDownField("UserLabel3", SampleColumns.UserLabel3), new FillDownField("UserLabel4", SampleColumns.UserLabel4),
                new FillDownField("UserLabel5", SampleColumns.UserLabel5), new FillDownField("Comment", SampleColumns.Comment),
                new FillDownField("SampleName", SampleColumns.SampleName)
            });
            OkCommand = new RelayCommand(() => CloseWindowRequested?.Invoke(this, new CloseWindowRequestedEventArgs(true)),
                () => EndRow >= StartRow && GetFillDownList().Any());
            CancelCommand = new RelayCommand(() => CloseWindowRequested?.Invoke(this, new CloseWindowRequestedEventArgs(false)));
        }

        public event EventHandler<CloseWindowRequestedEventArgs> CloseWindowRequested;

        public string Title => "Fill Down";

        public bool IsCloseAllowed => true;

        public ICommand OkCommand { get; }

        public ICommand CancelCommand { get; }

        /// <summary>
        /// The columns offered, in grid order.
        /// </summary>
        public ObservableCollection<FillDownField> Fields { get; }

        /// <summary>
        /// The row the values are taken from.
        /// </summary>
        public int SourceRow { get; set; }

        /// <summary>
        /// The first row filled.
        /// </summary>
        public int StartRow { get; set; }

        /// <summary>
        /// The last row filled.
        /// </summary>
        public int EndRow
        {
            get => _endRow;
            set => SetProperty(ref _endRow, value);
        }

        /// <summary>
        /// True offers the Gateshead card position column too.
        /// </summary>
        public bool IsGatesHeadConfig
        {
            get => _isGatesHeadConfig;
            set
            {
                if (SetProperty(ref _isGatesHeadConfig, value))
                {
                    if (value)
                    {
                        Fields.Add(new FillDownField(GhCardPositionField, SampleColumns.NanoCardPos));
                    }
                    else
                    {
                        Fields.Remove(Fields.FirstOrDefault(f => f.Name == GhCardPositionField));
                    }
                }
            }
        }

        /// <summary>
        /// False when the rows mix unknown samples with others, whose levels must not be handed on.
        /// </summary>
        public bool IsLevelEnabled
        {
            get => _isLevelEnabled;
            set
            {
                SetProperty(ref _isLevelEnabled, value);
                var level = Fields.First(f => f.Name == LevelField);
                level.IsEnabled = value;
                level.IsChecked &= value;
            }
        }

        /// <summary>
        /// Shows the user label columns by their headings.
        /// </summary>
        public void SetSettingUserLabels(string[] userLabels)
        {
            for (var i = 0; i < userLabels.Length; i++)
            {
                var field = Fields.FirstOrDefault(f => f.Name == "UserLabel" + (i + 1));
                if (field != null && !string.IsNullOrWhiteSpace(userLabels[i]))
                {
                    field.Label = userLabels[i];
                }
            }
        }

        /// <summary>
        /// Ticks the columns of the cells the user selected.
        /// </summary>
        public void SetSelectedFillDownFields(IEnumerable<string> fieldNames)
        {
            foreach (var field in Fields)
            {
                field.IsChecked = field.IsEnabled && fieldNames != null && fieldNames.Contains(field.Name);
            }
        }

        /// <summary>
        /// The names of the ticked columns.
        /// </summary>
        public IEnumerable<string> GetFillDownList() => Fields.Where(field => field.IsChecked && field.IsEnabled).Select(field => field.Name).ToList();

        /// <summary>
        /// A column the dialog offers.
        /// </summary>
        internal class FillDownField : ViewModelBase
        {
            private string _label;
            private bool _isChecked;
            private bool _isEnabled = true;

            public FillDownField(string name, string label)
            {
                Name = name;
                _label = label;
            }

            public string Name { get; }

            public string Label
            {
                get => _label;
                set => SetProperty(ref _label, value);
            }

            public bool IsChecked
            {
                get => _isChecked;
                set => SetProperty(ref _isChecked, value);
            }

            public bool IsEnabled
            {
                get => _isEnabled;
                set => SetProperty(ref _isEnabled, value);
            }
        }
    }
}
