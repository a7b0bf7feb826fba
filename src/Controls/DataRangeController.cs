using System;
using System.Text;
using System.Globalization;
using System.Collections.Generic;
using BrimerelFisher.Xcalibur.Localization;

namespace BrimerelFisher.Xcalibur.HomePage.Controls
{
    /// <summary>
    /// Custom helper class to represent for Run Ranges & Tag Ranges
    /// </summary>
    /// <typeparam name="T">Datatype of integer or Double</typeparam>
    internal class DataRangeController<T> : ICloneable
    {
        #region Private Members
        /// <summary>
        /// Range Value for RunRange String
        /// </summary>
        private string _rangeValue;

        List<DataRange<T>> _listOfDataRanges = new List<DataRange<T>>();

        char _separator;
        char _delimiter;
        DataRange<T>[] _dataRanges;
        string _stringValue = String.Empty;
        CultureInfo _cultureInfo;
        TextInfo _textInfo;

        T _lowerLimit;
        T _upperLimit;
        char _wildcard;
        #endregion

        #region CTOR
        /// <summary>
        /// Default CTOR
        /// </summary>
        public DataRangeController()
        {
            Value = string.Empty;
            _separator = "-".ToCharArray()[0];
            _cultureInfo = CultureInfo.CurrentCulture;
            _textInfo = _cultureInfo.TextInfo;
            // The delimiter is the first character of the current culture's list separator, e.g.
            // "," or ";". The same text can therefore split differently under another culture.
            _delimiter = _textInfo.ListSeparator.ToCharArray()[0];

            // For handling "*" 
            _wildcard = Convert.ToChar("*", _cultureInfo);
        }

        /// <summary>
        /// CTOR - with value
        /// </summary>
        /// <param name="value"></param>
        public DataRangeController(string value) : this()
        {
            InitializeController(value);
        }

        /// <summary>
        /// CTOR- with value & lower & upp limits
        /// </summary>
        /// <param name="value"></param>
        public DataRangeController(string value, T lowerLimit, T upperLimit) : this()
        {
            // The limits are set before parsing so that "*" in the value resolves to them.
            _lowerLimit = lowerLimit;
            _upperLimit = upperLimit;

            InitializeController(value);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Actual Data Range value from Datarange String.
        /// </summary>
        private string Value
        {
            get { return _rangeValue; }
            set { _rangeValue = value; }
        }

        /// <summary>
        /// Character separator used between MinValue & MaxValue.
        /// </summary>
        public char Separator
        {
            get { return _separator; }
        }

        /// <summary>
        /// Character separator used to seperate the DataRange instances.
        /// </summary>
        public char Delimiter
        {
            get { return _delimiter; }
        }
        #endregion

        #region "Methods"
        /// <summary>
        /// Gets the array of DataRange(s) 
        /// </summary>
        /// <returns>Collection of DataRange(s)</returns>
        public DataRange<T>[] DataRanges()
        {
            return AddDataRangeCollections();
        }

        /// <summary>
        /// Dynamically adds the dataranges instance 
        /// </summary>
        /// <param name="dr"></param>
        public void Add(DataRange<T> dr)
        {
            // The range is checked before it is stored. Equal min and max are allowed, and a
            // reversed range throws without changing the list or the text.
            if (CompareMinMax(dr.MinValue, dr.MaxValue))
            {
                _listOfDataRanges.Add(dr);
                // The added range is appended to the text form with the delimiter, so ToString
                // includes it after any parsed ranges.
                ConstructDataRangeString(dr);
            }
            else
            {
                throw new ArgumentOutOfRangeException(ErrorStrings.DataRangeMinGreaterThanMax);
            }
        }

        /// <summary>
        /// Prints the Data range value as a string 
        /// </summary>
        /// <returns>RunRange Value</returns>
        public override string ToString()
        {
            return Value;
        }

        /// <summary>
        /// clone method 
        /// </summary>
        /// <returns>Returns a clone copy of DataRangeController<T></returns>
        public object Clone()
        {
            // The clone gets its own list of added ranges, so Add on the clone leaves the original
            // as it is.
            var clone = (DataRangeController<T>)this.MemberwiseClone();
            clone._listOfDataRanges = new List<DataRange<T>>(_listOfDataRanges);
            return clone;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Assign * based on the Cases
        /// * case 1: Only the star case
        /// * case 2: Value equals the Lower limit / Upper limit of scan or rt
        /// </summary>
        /// <param name="value"></param>
        /// <param name="isInt"></param>
        ///<param name="bound"></param>
        private static string AssignStarValue(object value, bool isInt, object bound)
        {
            var numberFormatInfo = CultureInfo.CurrentCulture.NumberFormat;

            if (isInt)
            {
                // The value and its bound are compared as ints. A match prints "*", and anything
                // else prints the value's own ToString text.
                if (Convert.ToInt32(value, numberFormatInfo) == Convert.ToInt32(bound, numberFormatInfo))
                {
                    return "*";
                }
                return value.ToString();
            }
            else
            {
                double display = Convert.ToDouble(value, numberFormatInfo);
                double upper = Convert.ToDouble(bound, numberFormatInfo);
                // use Epsilon for floating point comparisons
                if (Math.Abs(display - upper) < double.Epsilon)
                {
                    return "*";
                }
                return value.ToString();
            }
        }

        /// <summary>
        /// Compare the minimum and maximum value
        /// </summary>
        /// <param name="minValue"></param>
        /// <param name="maxValue"></param>
        /// <returns>Returns true if min/max values are equal or if min is less than max, returns false if min is is greater than mai</returns>
        private static bool CompareMinMax(T minValue, T maxValue)
        {
            var numberFormatInfo = CultureInfo.CurrentCulture.NumberFormat;
            Type genericType = typeof(T);
            bool result = true;

            // Both branches can run only if T accepts both int and double. The int or double check
            // in InitializeController limits T to those types when a value is given.
            if (genericType.IsAssignableFrom(typeof(int)))
            {
                int min = Convert.ToInt32(minValue, numberFormatInfo);
                int max = Convert.ToInt32(maxValue, numberFormatInfo);
                if (max < min)
                {
                    result = false;
                }
            }
            if (genericType.IsAssignableFrom(typeof(double)))
            {
                Double min = Convert.ToDouble(minValue, numberFormatInfo);
                Double max = Convert.ToDouble(maxValue, numberFormatInfo);
                if (max < min)
                {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns true if the expression can be converted to a number
        /// </summary>
        /// <param name="expression">The expression to check for null values</param>
        /// <returns>Returns true if the expression can be converted to a number</returns>
        private static bool IsNumeric(object expression)
        {
            Double result;
            NumberFormatInfo numberFormatInfo = CultureInfo.CurrentCulture.NumberFormat;
            // Parsing uses the current culture, as Resolve's conversion does, so an accepted value
            // converts to the same number. An int controller accepts whole numbers only.
            if (typeof(T).IsAssignableFrom(typeof(int)))
            {
                return Int32.TryParse(Convert.ToString(expression, numberFormatInfo), NumberStyles.Integer, numberFormatInfo, out _);
            }
            return Double.TryParse(Convert.ToString(expression, numberFormatInfo), NumberStyles.Float, numberFormatInfo, out result);
        }

        /// <summary>
        /// Update run range value.
        /// </summary>
        /// <param name="dataRange"></param>
        private void ConstructDataRangeString(DataRange<T> dataRange)
        {
            // Each range is appended to the text built so far. The delimiter is added only when
            // that text is not empty.
            StringBuilder sbDataRange = new StringBuilder(_stringValue);
            if (_stringValue.Length > 0)
            {
                sbDataRange.Append(Delimiter);
            }

            Type genericType = typeof(T);
            string minValueString = string.Empty;
            string maxValueString = string.Empty;
            if (genericType.IsAssignableFrom(typeof(int)))
            {
                // When both limits print the same, e.g. both 0 because no limits were given, the
                // type's own MinValue/MaxValue are used as the bounds that print as "*".
                if (string.Compare(_lowerLimit.ToString(), _upperLimit.ToString(), StringComparison.CurrentCulture) == 0)
                {
                    minValueString = AssignStarValue(dataRange.MinValue, true, int.MinValue);
                    maxValueString = AssignStarValue(dataRange.MaxValue, true, int.MaxValue);
                }
                else
                {
                    minValueString = AssignStarValue(dataRange.MinValue, true, _lowerLimit);
                    maxValueString = AssignStarValue(dataRange.MaxValue, true, _upperLimit);
                }
            }

            if (genericType.IsAssignableFrom(typeof(double)))
            {
                if (string.Compare(_lowerLimit.ToString(), _upperLimit.ToString(), StringComparison.CurrentCulture) == 0)
                {
                    minValueString = AssignStarValue(dataRange.MinValue, false, double.MinValue);
                    maxValueString = AssignStarValue(dataRange.MaxValue, false, double.MaxValue);
                }
                else
                {
                    minValueString = AssignStarValue(dataRange.MinValue, false, _lowerLimit);
                    maxValueString = AssignStarValue(dataRange.MaxValue, false, _upperLimit);
                }
            }

            sbDataRange.Append(minValueString);
            sbDataRange.Append(Separator);
            sbDataRange.Append(maxValueString);
            // The text form and _stringValue are kept equal so the next append continues from the
            // full text.
            Value = sbDataRange.ToString();
            _stringValue = Value;
        }

        /// <summary>
        /// Sets the Min and Max Value of the DataRange
        /// </summary>
        private void SetMinMaxDataRange()
        {
            if (_rangeValue != null)
            {
                string[] tempDataRange;
                // The text splits only when the list delimiter appears after the first character.
                // A string without a delimiter becomes a single range.
                if (_rangeValue.IndexOf(_delimiter) > 0)
                {
                    tempDataRange = _rangeValue.Split(_delimiter);
                }
                else
                {
                    tempDataRange = new string[] { _rangeValue };
                }

                // The array holds one slot per delimited piece and is replaced on each parse.
                _dataRanges = new DataRange<T>[tempDataRange.Length];

                for (Int32 count = 0; count < tempDataRange.Length; count++)
                {
                    string tempString = tempDataRange[count];

                    // For Scan Range & RT range
                    string lowerValue;
                    string upperValue;

                    DataRange<T> dataRange = new DataRange<T>();
                    if (tempString.Contains(_separator.ToString()))
                    {
                        bool separatorFound = false;
                        for (int index = 0; index < tempString.Length; index++)
                        {
                            if (index == 0)
                                continue;
                            if (tempString[index] == _separator)
                            {
                                // A separator only splits when the character before it is a digit
                                // or "*", so a leading minus is read as a sign. For example,
                                // "-5--3" splits at index 2 into "-5" and "-3", and index 0 is
                                // never tested.
                                if (Char.IsDigit(tempString[index - 1]) || (tempString[index - 1] == _wildcard))
                                {
                                    lowerValue = tempString.Substring(0, index);
                                    dataRange.MinValue = Resolve(lowerValue, true);

                                    // Skips past the separator. With trailing text like "5-",
                                    // nothing follows, and MaxValue stays at default(T).
                                    index++;
                                    if (index != tempString.Length)
                                    {
                                        upperValue = tempString.Substring(index);
                                        dataRange.MaxValue = Resolve(upperValue, false);
                                    }

                                    separatorFound = true;
                                    break;
                                }
                            }
                        }

                        if (!separatorFound)
                        {
                            // No separator qualified, e.g. "-5", so the whole text is one value
                            // and the range is min = max = -5.
                            lowerValue = tempString;
                            dataRange.MinValue = Resolve(lowerValue, true);
                            dataRange.MaxValue = Resolve(tempString.Trim(), false);
                        }
                    }
                    else if (tempString.IndexOf(_separator) == -1)
                    {
                        dataRange.MinValue = Resolve(tempString.Trim(), true);
                        dataRange.MaxValue = Resolve(tempString.Trim(), false);
                    }
                    else
                    {
                        lowerValue = tempString.Substring(0, tempString.IndexOf(_separator));
                        dataRange.MinValue = Resolve(lowerValue, true);
                        upperValue = tempString.Substring(tempString.IndexOf(_separator) + 1, tempString.Length - 1 - tempString.IndexOf(_separator));
                        dataRange.MaxValue = Resolve(upperValue, false);
                    }

                    // Ranges are validated one at a time, so when this throws, the earlier ranges
                    // are already stored and already appended to the text form.
                    if (CompareMinMax(dataRange.MinValue, dataRange.MaxValue))
                    {
                        _dataRanges[count] = dataRange;
                        ConstructDataRangeString(dataRange);
                    }
                    else
                    {
                        throw new ArgumentOutOfRangeException(ErrorStrings.DataRangeMinGreaterThanMax);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the range value
        /// </summary>
        /// <param name="value">Value within the range</param>
        /// <param name="isMinSide">Lower value bool</param>
        private T Resolve(string value, bool isMinSide)
        {
            T dataValue;
            dataValue = default(T);

            Type genericType = typeof(T);
            var numberFormatInfo = CultureInfo.CurrentCulture.NumberFormat;
            if (IsNumeric(value))
            {
                if (genericType.IsAssignableFrom(typeof(int)))
                {
                    // The box-then-unbox cast is needed because a generic T cannot be converted
                    // from int or double directly.
                    dataValue = (T)(object)Convert.ToInt32(value, numberFormatInfo);
                }
                if (genericType.IsAssignableFrom(typeof(double)))
                {
                    dataValue = (T)(object)Convert.ToDouble(value, numberFormatInfo);
                }
            }
            else
            {
                // "*" maps to the lower limit on the min side and the upper limit on the max side.
                // Without limits, both are default(T), and "*" leaves the range open with the
                // type's own MinValue/MaxValue, which ConstructDataRangeString prints as "*".
                if (value == "*")
                {
                    if (Equals(_lowerLimit, _upperLimit))
                    {
                        return typeof(T).IsAssignableFrom(typeof(int))
                            ? (T)(object)(isMinSide ? int.MinValue : int.MaxValue)
                            : (T)(object)(isMinSide ? double.MinValue : double.MaxValue);
                    }
                    if (isMinSide)
                    {
                        return _lowerLimit;
                    }
                    else
                    {
                        return _upperLimit;
                    }
                }
                // Any text that is neither numeric nor exactly "*" is rejected, including a padded
                // " * ".
                throw new InvalidCastException("Not a Valid Number.");
            }

            return dataValue;
        }

        /// <summary>
        /// Adds the data ranges collections & returns an array of dataranges
        /// </summary>
        /// <returns></returns>
        private DataRange<T>[] AddDataRangeCollections()
        {
            Int32 count;
            Int32 index = 0;

            if (_dataRanges != null)
            {
                // Parsed ranges come first and added ranges follow, in the order they were added.
                // The result is a new array on every call.
                count = _dataRanges.Length + _listOfDataRanges.Count;
            }
            else
            {
                count = _listOfDataRanges.Count;
            }

            DataRange<T>[] tempDataRange = new DataRange<T>[count];

            if (_dataRanges != null && _dataRanges.Length != 0)
            {
                for (index = 0; index < _dataRanges.Length; index++)
                {
                    tempDataRange[index] = _dataRanges[index];
                }
            }

            if (_listOfDataRanges.Count > 0)
            {
                // tempIndex continues from where the parsed ranges ended. For example, with 2
                // parsed and 3 added ranges, the slots are 2 to 4, reading list items 0 to 2.
                for (int tempIndex = index; tempIndex < index + _listOfDataRanges.Count; tempIndex++)
                {
                    tempDataRange[tempIndex] = _listOfDataRanges[tempIndex - index];
                }
            }
            return tempDataRange;
        }

        private void InitializeController(string value)
        {
            // A null or empty value returns here, with the separator, delimiter and culture that
            // the parameterless constructor set.
            if(string.IsNullOrEmpty(value))
            {
                return;
            }

            Type genericType = typeof(T);
            if (!genericType.IsAssignableFrom(typeof(int)) && !genericType.IsAssignableFrom(typeof(double)))
            {
                throw new InvalidOperationException("DataType should be int or Double only.");
            }
            else
            {
                // The value is stored before parsing because SetMinMaxDataRange reads _rangeValue.
                _rangeValue = value;
                _separator = "-".ToCharArray()[0];
                _cultureInfo = CultureInfo.CurrentCulture;
                _textInfo = _cultureInfo.TextInfo;
                _delimiter = _textInfo.ListSeparator.ToCharArray()[0];

                // For handling "*" 
                _wildcard = Convert.ToChar("*", _cultureInfo);
                // This must run after the separator, delimiter and "*" characters are set, because
                // parsing depends on all three.
                SetMinMaxDataRange();
            }
        }
        #endregion
    }
}
