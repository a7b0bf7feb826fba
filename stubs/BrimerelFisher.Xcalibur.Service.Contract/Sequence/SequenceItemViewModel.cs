// Stand-in for a row of the sequence grid editor (not available here); see README.md.
// It lives in this contract assembly because the Gateshead contracts pass rows as well.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.Xcalibur.Framework.UI.ViewModel;

namespace BrimerelFisher.Xcalibur.Sequence.ViewModels
{
    /// <summary>
    /// One row of the sequence grid: the cell texts of a sample, their validation errors and
    /// whether the row was edited. Valid cell values are written through to <see cref="Sample"/>;
    /// extra columns that capabilities add are kept in <see cref="ExtraColumnData"/>.
    /// </summary>
    public class SequenceItemViewModel : ViewModelBase, IDataErrorInfo
    {
        /// <summary>
        /// The names of the standard columns, in grid order. They are the property names of the row.
        /// </summary>
        public static readonly IReadOnlyList<string> ColumnNames = new[]
        {
            nameof(SampleType), nameof(FileName), nameof(SampleId), nameof(Path), nameof(InstMeth), nameof(ProcMeth),
            nameof(CalibrationFile), nameof(Position), nameof(InjVol), nameof(Level), nameof(SampleWeight),
            nameof(SampleVolume), nameof(IstdAmount), nameof(DilutionFactor), nameof(UserLabel1), nameof(UserLabel2),
            nameof(UserLabel3), nameof(UserLabel4), nameof(UserLabel5), nameof(Comment), nameof(SampleName)
        };

        private static readonly HashSet<string> NumericColumns = new HashSet<string>
        {
            nameof(InjVol), nameof(SampleWeight), nameof(SampleVolume), nameof(IstdAmount), nameof(DilutionFactor)
        };

        /// <summary>
        /// Other spellings of the column names (grid labels) that callers may use.
        /// </summary>
        private static readonly Dictionary<string, string> Aliases = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "Vial", nameof(Position) }, { "VialPosition", nameof(Position) }, { "InjectionVolume", nameof(InjVol) },
            { "InstrumentMethod", nameof(InstMeth) }, { "ProcessingMethod", nameof(ProcMeth) }, { "RawFileName", nameof(FileName) },
            { "CalibrationLevel", nameof(Level) }, { "CalFile", nameof(CalibrationFile) }
        };

        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _errors = new Dictionary<string, string>();
        private double _injectionVolumeLow;
        private double _injectionVolumeHigh;
        private Func<string, string> _positionCheck;
        private bool _isDirty;

        /// <summary>
        /// Creates the row of the given sample and reads its cell texts from it.
        /// </summary>
        public SequenceItemViewModel(SampleInformation sample)
        {
            Sample = sample ?? throw new ArgumentNullException(nameof(sample));
            ID = Guid.NewGuid().ToString();
            foreach (var column in ColumnNames)
            {
                _values[column] = SampleAccess.Read(sample, column);
            }

            foreach (var column in ColumnNames)
            {
                Validate(column);
            }
        }

        /// <summary>
        /// Raised after a cell value changed, with the old and the new value; the index is -1 (the
        /// editor that holds the row passes the event on with the row's index).
        /// </summary>
        public event EventHandler<ItemPropertyValueChangedArgs> ValueChanged;

        /// <summary>
        /// The sample the row shows.
        /// </summary>
        public SampleInformation Sample { get; }

        /// <summary>
        /// A unique id of the row.
        /// </summary>
        public string ID { get; }

        /// <summary>
        /// The values of the extra columns, by column name.
        /// </summary>
        public Dictionary<string, object> ExtraColumnData { get; } = new Dictionary<string, object>();

        public bool IsDirty
        {
            get => _isDirty;
            private set => SetProperty(ref _isDirty, value);
        }

        /// <summary>
        /// The smallest injection volume allowed; no limit applies while it is not below <see cref="InjectionVolumeHigh"/>.
        /// </summary>
        public double InjectionVolumeLow
        {
            get => _injectionVolumeLow;
            set
            {
                _injectionVolumeLow = value;
                Validate(nameof(InjVol));
            }
        }

        /// <summary>
        /// The largest injection volume allowed; no limit applies while it is not above <see cref="InjectionVolumeLow"/>.
        /// </summary>
        public double InjectionVolumeHigh
        {
            get => _injectionVolumeHigh;
            set
            {
                _injectionVolumeHigh = value;
                Validate(nameof(InjVol));
            }
        }

        /// <summary>
        /// Checks a vial position: gives its error, or null when the position is valid. No check
        /// applies while it is null.
        /// </summary>
        public Func<string, string> PositionCheck
        {
            get => _positionCheck;
            set
            {
                _positionCheck = value;
                Validate(nameof(Position));
            }
        }

        /// <summary>
        /// The sample type by name (a <see cref="BrimerelFisher.CommonCore.Data.Business.SampleType"/> member).
        /// </summary>
        public string SampleType { get => Get(); set => Set(value); }

        public string FileName { get => Get(); set => Set(value); }

        public string SampleId { get => Get(); set => Set(value); }

        public string Path { get => Get(); set => Set(value); }

        /// <summary>
        /// The instrument method file.
        /// </summary>
        public string InstMeth { get => Get(); set => Set(value); }

        /// <summary>
        /// The processing method file.
        /// </summary>
        public string ProcMeth { get => Get(); set => Set(value); }

        public string CalibrationFile { get => Get(); set => Set(value); }

        /// <summary>
        /// The vial position.
        /// </summary>
        public string Position { get => Get(); set => Set(value); }

        /// <summary>
        /// The injection volume as typed; empty means none.
        /// </summary>
        public string InjVol { get => Get(); set => Set(value); }

        /// <summary>
        /// The calibration level.
        /// </summary>
        public string Level { get => Get(); set => Set(value); }

        public string SampleWeight { get => Get(); set => Set(value); }

        public string SampleVolume { get => Get(); set => Set(value); }

        public string IstdAmount { get => Get(); set => Set(value); }

        public string DilutionFactor { get => Get(); set => Set(value); }

        public string UserLabel1 { get => Get(); set => Set(value); }

        public string UserLabel2 { get => Get(); set => Set(value); }

        public string UserLabel3 { get => Get(); set => Set(value); }

        public string UserLabel4 { get => Get(); set => Set(value); }

        public string UserLabel5 { get => Get(); set => Set(value); }

        public string Comment { get => Get(); set => Set(value); }

        public string SampleName { get => Get(); set => Set(value); }

        /// <summary>
        /// All errors of the row, one per line; empty when the row is valid.
        /// </summary>
        public string Error => string.Join(Environment.NewLine, ColumnNames.Where(_errors.ContainsKey).Select(c => _errors[c]));

        /// <summary>
        /// The error of the named column; empty when it is valid.
        /// </summary>
        public string this[string columnName] => HasError(columnName, out var error) ? error : string.Empty;

        /// <summary>
        /// The standard column a name or grid label stands for; null for any other name (extra columns).
        /// </summary>
        public static string ToColumnName(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return null;
            }

            var compact = name.Replace(" ", string.Empty);
            var column = ColumnNames.FirstOrDefault(c => string.Equals(c, compact, StringComparison.OrdinalIgnoreCase));
            if (column == null)
            {
                Aliases.TryGetValue(compact, out column);
            }

            return column;
        }

        /// <summary>
        /// The value of a standard column (its text) or of an extra column.
        /// </summary>
        public object GetValue(string columnName)
        {
            var column = ToColumnName(columnName);
            if (column != null)
            {
                return _values[column];
            }

            return ExtraColumnData.TryGetValue(columnName, out var value) ? value : null;
        }

        /// <summary>
        /// Sets the value of a standard column (as text) or of an extra column, marks the row dirty
        /// and raises <see cref="ValueChanged"/> when the value differs.
        /// </summary>
        public void SetValue(string columnName, object value)
        {
            var column = ToColumnName(columnName);
            if (column != null)
            {
                Set(Convert.ToString(value, CultureInfo.CurrentCulture) ?? string.Empty, column);
                return;
            }

            ExtraColumnData.TryGetValue(columnName, out var oldValue);
            if (Equals(oldValue, value))
            {
                return;
            }

            ExtraColumnData[columnName] = value;
            IsDirty = true;
            OnPropertyChanged(columnName);
            ValueChanged?.Invoke(this, new ItemPropertyValueChangedArgs(this, -1, columnName, oldValue, value));
        }

        /// <summary>
        /// Tells whether the named column has an error.
        /// </summary>
        public bool HasError(string columnName, out string error)
        {
            error = string.Empty;
            var column = ToColumnName(columnName);
            if (column == null || !_errors.TryGetValue(column, out var found))
            {
                return false;
            }

            error = found;
            return true;
        }

        /// <summary>
        /// Tells whether the vial position is valid.
        /// </summary>
        public bool IsPositionValid(out string error) => !HasError(nameof(Position), out error);

        /// <summary>
        /// Checks the named column again and tells the view to refresh it. When
        /// <paramref name="keepCurrentValue"/> is false the column is first set to <paramref name="value"/>.
        /// </summary>
        public void RefreshProperty(string propertyName, string value, bool keepCurrentValue)
        {
            var column = ToColumnName(propertyName);
            if (column == null)
            {
                return;
            }

            if (!keepCurrentValue)
            {
                Set(value ?? string.Empty, column);
            }

            Validate(column);
            OnPropertyChanged(column);
        }

        /// <summary>
        /// Marks the row as edited.
        /// </summary>
        public void MarkDirty() => IsDirty = true;

        /// <summary>
        /// Marks the row as saved.
        /// </summary>
        public void ResetDirty() => IsDirty = false;

        /// <summary>
        /// Writes the valid cell values to <see cref="Sample"/> again.
        /// </summary>
        public void WriteToSample()
        {
            foreach (var column in ColumnNames.Where(c => !_errors.ContainsKey(c)))
            {
                SampleAccess.Write(Sample, column, _values[column]);
            }
        }

        private string Get([System.Runtime.CompilerServices.CallerMemberName] string column = null) => _values[column];

        private void Set(string value, [System.Runtime.CompilerServices.CallerMemberName] string column = null)
        {
            value = value ?? string.Empty;
            var oldValue = _values[column];
            if (oldValue == value)
            {
                return;
            }

            _values[column] = value;
            if (Validate(column))
            {
                SampleAccess.Write(Sample, column, value);
            }

            IsDirty = true;
            OnPropertyChanged(column);
            OnPropertyChanged(nameof(Error));
            ValueChanged?.Invoke(this, new ItemPropertyValueChangedArgs(this, -1, column, oldValue, value));
        }

        /// <returns>true when the column is valid.</returns>
        private bool Validate(string column)
        {
            var error = FindError(column, _values[column]);
            if (error == null)
            {
                _errors.Remove(column);
                return true;
            }

            _errors[column] = error;
            return false;
        }

        private string FindError(string column, string value)
        {
            if (column == nameof(SampleType))
            {
                return Enum.TryParse<SampleType>(value, true, out _) ? null : $"'{value}' is not a sample type.";
            }

            if (column == nameof(FileName))
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    return "A file name is required.";
                }

                return value.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0 ? $"'{value}' is not a valid file name." : null;
            }

            if (column == nameof(Position))
            {
                return PositionCheck?.Invoke(value);
            }

            if (column == nameof(Path))
            {
                return value.IndexOfAny(System.IO.Path.GetInvalidPathChars()) >= 0 ? $"'{value}' is not a valid path." : null;
            }

            if (!NumericColumns.Contains(column) || string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            if (!double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out var number))
            {
                return $"'{value}' is not a number.";
            }

            if (column == nameof(InjVol) && InjectionVolumeHigh > InjectionVolumeLow
                && (number < InjectionVolumeLow || number > InjectionVolumeHigh))
            {
                return $"The injection volume must be between {InjectionVolumeLow} and {InjectionVolumeHigh}.";
            }

            return null;
        }

        /// <summary>
        /// Reads and writes the sample's member behind each column. The user labels, comment and
        /// sample name are found by name, as the data library's sample may not carry them.
        /// </summary>
        private static class SampleAccess
        {
            public static string Read(SampleInformation sample, string column)
            {
                switch (column)
                {
                    case nameof(SampleType): return sample.SampleType.ToString();
                    case nameof(FileName): return sample.RawFileName ?? string.Empty;
                    case nameof(SampleId): return sample.SampleId ?? string.Empty;
                    case nameof(Path): return sample.Path ?? string.Empty;
                    case nameof(InstMeth): return sample.InstrumentMethodFile ?? string.Empty;
                    case nameof(ProcMeth): return sample.ProcessingMethodFile ?? string.Empty;
                    case nameof(CalibrationFile): return sample.CalibrationFile ?? string.Empty;
                    case nameof(Position): return sample.Vial ?? string.Empty;
                    case nameof(InjVol): return sample.InjectionVolume.ToString(CultureInfo.CurrentCulture);
                    case nameof(Level): return sample.CalibrationLevel ?? string.Empty;
                    case nameof(SampleWeight): return sample.SampleWeight.ToString(CultureInfo.CurrentCulture);
                    case nameof(SampleVolume): return sample.SampleVolume.ToString(CultureInfo.CurrentCulture);
                    case nameof(IstdAmount): return sample.IstdAmount.ToString(CultureInfo.CurrentCulture);
                    case nameof(DilutionFactor): return sample.DilutionFactor.ToString(CultureInfo.CurrentCulture);
                    case nameof(Comment):
                    case nameof(SampleName):
                        return typeof(SampleInformation).GetProperty(column)?.GetValue(sample) as string ?? string.Empty;
                    default:
                        var userText = UserText(sample);
                        var index = UserLabelIndex(column);
                        return userText != null && index < userText.Count ? userText[index] ?? string.Empty : string.Empty;
                }
            }

            public static void Write(SampleInformation sample, string column, string value)
            {
                switch (column)
                {
                    case nameof(SampleType): sample.SampleType = (SampleType)Enum.Parse(typeof(SampleType), value, true); break;
                    case nameof(FileName): sample.RawFileName = value; break;
                    case nameof(SampleId): sample.SampleId = value; break;
                    case nameof(Path): sample.Path = value; break;
                    case nameof(InstMeth): sample.InstrumentMethodFile = value; break;
                    case nameof(ProcMeth): sample.ProcessingMethodFile = value; break;
                    case nameof(CalibrationFile): sample.CalibrationFile = value; break;
                    case nameof(Position): sample.Vial = value; break;
                    case nameof(InjVol): sample.InjectionVolume = ToNumber(value); break;
                    case nameof(Level): sample.CalibrationLevel = value; break;
                    case nameof(SampleWeight): sample.SampleWeight = ToNumber(value); break;
                    case nameof(SampleVolume): sample.SampleVolume = ToNumber(value); break;
                    case nameof(IstdAmount): sample.IstdAmount = ToNumber(value); break;
                    case nameof(DilutionFactor): sample.DilutionFactor = ToNumber(value); break;
                    case nameof(Comment):
                    case nameof(SampleName):
                        var property = typeof(SampleInformation).GetProperty(column);
                        if (property != null && property.CanWrite)
                        {
                            property.SetValue(sample, value);
                        }

                        break;
                    default:
                        var userText = UserText(sample);
                        var index = UserLabelIndex(column);
                        if (userText != null && index < userText.Count)
                        {
                            userText[index] = value;
                        }

                        break;
                }
            }

            private static IList<string> UserText(SampleInformation sample) =>
                typeof(SampleInformation).GetProperty("UserText")?.GetValue(sample) as IList<string>;

            private static int UserLabelIndex(string column) => column[column.Length - 1] - '1';

            private static double ToNumber(string value) =>
                string.IsNullOrWhiteSpace(value) ? 0 : double.Parse(value, NumberStyles.Float, CultureInfo.CurrentCulture);
        }
    }
}
