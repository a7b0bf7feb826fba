using System;
using System.ComponentModel;      
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Text;
using BrimerelFisher.Xcalibur.Localization;

namespace BrimerelFisher.Xcalibur.HomePage.Controls
{
    /// <summary>
    /// custom control for Double Range  
    /// </summary>
    internal class DoubleRangeControl : TextBox
    {
        public static readonly DependencyProperty MessageBoxMessageProperty = DependencyProperty.Register("MessageBoxMessage", typeof(string), typeof(DoubleRangeControl),
            new UIPropertyMetadata(null));

        public static readonly DependencyProperty TooltipMessagePrefixProperty = DependencyProperty.Register("TooltipMessagePrefix", typeof(string), typeof(DoubleRangeControl),
            new UIPropertyMetadata(null));

        public static readonly DependencyProperty TooltipMessageSuffixProperty = DependencyProperty.Register("TooltipMessageSuffix", typeof(string), typeof(DoubleRangeControl),
        new UIPropertyMetadata(null));

        public static readonly DependencyProperty AutoFocusProperty = DependencyProperty.Register("AutoFocus", typeof(bool), typeof(DoubleRangeControl),
            new UIPropertyMetadata(false));

        public static readonly DependencyProperty AutoValidateProperty = DependencyProperty.Register("AutoValidate", typeof(bool), typeof(DoubleRangeControl),
            new UIPropertyMetadata(false));

        public static readonly DependencyProperty FormatProperty = DependencyProperty.Register("Format", typeof(string), typeof(DoubleRangeControl),
            new FrameworkPropertyMetadata(SetValues));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(DoubleRangeControl),
            new FrameworkPropertyMetadata(SetValues)); 

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(DoubleRangeControl),
            new FrameworkPropertyMetadata(SetValues));
        
        public static readonly DependencyProperty MessageCaptionProperty = DependencyProperty.Register("MessageCaption", typeof(string), typeof(DoubleRangeControl),
            new FrameworkPropertyMetadata(SetValues));
        
        public static readonly DependencyProperty ErrorStyleProperty = DependencyProperty.Register("ErrorStyle", typeof(ErrorStyle), typeof(DoubleRangeControl),
            new UIPropertyMetadata(default(ErrorStyle)));

        public static readonly DependencyProperty MaxNumberOfRangesProperty = DependencyProperty.Register("MaxNumberOfRanges", typeof(int), typeof(DoubleRangeControl),
            new UIPropertyMetadata(0, MaxNumberOfRangesCallback));

        public static readonly DependencyProperty ZeroRangesValidProperty = DependencyProperty.Register("ZeroRangesValid", typeof(bool), typeof(DoubleRangeControl),
            new UIPropertyMetadata(false));

        public static readonly DependencyProperty ShowStarRangeProperty = DependencyProperty.Register("ShowStarRange", typeof(bool), typeof(DoubleRangeControl),
            new UIPropertyMetadata(false));


        /// <summary>
        /// The number format and the separators are captured once, in the constructor. A later
        /// change of the thread culture does not affect them.
        /// </summary>
        private readonly NumberFormatInfo _numberFormat;
        private readonly string _delimiter;
        private readonly char _separator;
        private string _value;
        private bool _isMaxSet;
        private bool _isMinSet;
        
        private string _message;

        private int _maxNumberOfRanges = 100;

        private DataRangeController<double> _rangeController;

        private int _itemLengthInRange;
        private bool _precisionLock;

        private DoubleRangeFormat _doubleRangeFormatDelegate;
       
        /// <summary>
        /// constructor
        /// </summary>
        public DoubleRangeControl()
        {        
            CultureInfo cultureInfo = CultureInfo.CurrentCulture;
            AutoValidate = true;
            ZeroRangesValid = true;
            ShowStarRange = false;
            _numberFormat = cultureInfo.NumberFormat;
            // The culture's list separator, for example "," or ";", separates ranges in the
            // displayed text.
            _delimiter = cultureInfo.TextInfo.ListSeparator;
            // The separator between the two ends of a range is always '-', whatever the culture.
            _separator = Convert.ToChar("-", _numberFormat);
            MessageCaption = "Value Out of Range";
            Format = "F2";
            // int.MaxValue means there is no item-length limit until ItemLengthInRange is set.
            _itemLengthInRange = int.MaxValue;
            _precisionLock = true;
            _rangeController = new DataRangeController<double>();
        }

        /// <summary>
        /// Gets or Sets MessageBoxMessageProperty property. 
        /// </summary>
        [DisplayName("Message Box Message")]
        [Description("Set this property to override default MessageBox message")]
        [Category("Double Range Control")]
        public string MessageBoxMessage
        {
            get
            {
                return (string)GetValue(MessageBoxMessageProperty);
            }
            set
            {
                SetValue(MessageBoxMessageProperty, value);
            }
        }

        /// <summary>
        /// Gets or Sets TooltipMessagePrefix property. 
        /// </summary>
        [DisplayName("TooltipMessage Prefix")]
        [Description("Set this property to override default TooltipMessage Prefix")]
        [Category("Double Range Control")]
        public string TooltipMessagePrefix
        {
            get
            {
                return (string)GetValue(TooltipMessagePrefixProperty);
            }
            set
            {
                SetValue(TooltipMessagePrefixProperty, value);
            }
        }

        /// <summary>
        /// Gets or Sets TooltipMessageSuffix property. 
        /// </summary>
        [DisplayName("TooltipMessage Suffix")]
        [Description("Set this property to override default TooltipMessage Suffix")]
        [Category("Doubler Range Control")]
        public string TooltipMessageSuffix
        {
            get
            {
                return (string)GetValue(TooltipMessageSuffixProperty);
            }
            set
            {
                SetValue(TooltipMessageSuffixProperty, value);
            }
        }
        
        /// <summary>
        /// Gets or Sets AutoFocusProperty property.
        /// </summary>    
        [DisplayName("Auto Focus")]
        [Description("Specifies AutoFocus for the control")]
        [Category("Double Range Control")]
        public bool AutoFocus
        {
            get
            {
                return (bool)GetValue(AutoFocusProperty);
            }
            set
            {
                SetValue(AutoFocusProperty, value);
            }
        }

        /// <summary>
        /// Gets or Sets AutoValidateProerty property.
        /// </summary>   
        [DisplayName("Auto Validate")]
        [Description("Specifies if the control needs to be validated")]
        [Category("Double Range Control")]
        public bool AutoValidate
        {
            get
            {
                return (bool)GetValue(AutoValidateProperty);
            }
            set
            {
                SetValue(AutoValidateProperty, value);
            }
        }

        
        /// <summary>
        /// Gets or Sets Formatproperty property. Default value is "F2".
        /// </summary> 
        [DisplayName("Format")]
        [Description("Specifies the format for the control")]
        [Category("Double Range Control")]
        public string Format
        {
            get
            {
                return (string)GetValue(FormatProperty);               
            }
            set
            {
                SetValue(FormatProperty, value);                
            }
        }

        /// <summary>
        /// SetValues 
        /// </summary>
        private static void SetValues(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null new value is ignored, so clearing one of these properties does not reformat
            // or reset anything.
            if (e.NewValue == null)
            {
                return;
            }

            DoubleRangeControl control = (DoubleRangeControl)d;
            if (e.Property.Name == "Format")
            {
                // An empty format, such as the one CleanData sets, leaves the text as it is.
                if (!string.IsNullOrEmpty(e.NewValue.ToString()))
                {                  
                    // The ranges are rebuilt from the raw _value rather than from Text, so
                    // precision lost by an earlier format can come back. For example, "1.234"
                    // shown as "1.23" with F2 displays "1.234" again after switching to F3.
                    DataRangeController<double> tempRange = new DataRangeController<double>(control._value, control.Minimum, control.Maximum);
                    control.Text = control.GetFormatString(tempRange);
                    control._rangeController = tempRange;            
                }
            }
            else if (e.Property.Name == "Minimum")
            {               
                double minimumValue = (double)e.NewValue;
                // A crossed Minimum/Maximum pair is reported only once both bounds have been set.
                // The first bound set is accepted without any check.
                if (control._isMaxSet)
                {
                    if (minimumValue <= control.Maximum)
                    {
                        if (!control._isMinSet)
                        {
                            control._isMinSet = true;
                        }
                    }
                    else
                    {
                        // The value is kept even when it crosses the other bound. Only the dialog
                        // is shown.
                        string minmaxErrMessage = "Minimum value should be less than maximum value";
                        control.ShowErrorMsg(minmaxErrMessage);                       
                    }
                }
                else if (!control._isMinSet)
                {
                    control._isMinSet = true;
                }
            }
            else if (e.Property.Name == "Maximum")
            {              
                double maximumValue = (double)e.NewValue;
                if (control._isMinSet)
                {
                    if (maximumValue >= control.Minimum)
                    {
                        if (!control._isMaxSet)
                        {
                            control._isMaxSet = true;
                        }
                    }
                    else
                    {
                        string minmaxErrMessage = "Maximum value should be greater than minimum value";
                        control.ShowErrorMsg(minmaxErrMessage);                       
                    }
                }
                else if (!control._isMaxSet)
                {
                    control._isMaxSet =true;
                }
            }
            else if (e.Property.Name == "MessageCaption")
            {               
                if (string.IsNullOrEmpty(e.NewValue.ToString()))
                {
                    // An empty caption is replaced with the default text. The nested set triggers
                    // this callback again with a non-empty value, which does nothing.
                    control.MessageCaption = "Value Out of Range";
                }
            } 

        }


        /// <summary>
        /// Gets or Sets MinimumProperty property. 
        /// </summary>
        [DisplayName("Minimum")]
        [Description("Specifies the  minimum value for the control")]
        [Category("Double Range Control")]
        public double Minimum
        {
            get
            {
                return (double)GetValue(MinimumProperty);
            }
            set
            {
                SetValue(MinimumProperty, value);
            }
        }

        /// <summary>
        /// Gets or Sets MaximumProperty property. 
        /// </summary>
        [DisplayName("Maximum")]
        [Description("Specifies the maximum value for the  control")]
        [Category("Double Range Control")]
        public double Maximum
        {
            get
            {
                return (double)GetValue(MaximumProperty);
            }
            set
            {
                SetValue(MaximumProperty, value);
            }
        }

        /// <summary>
        /// Gets or Sets MessageCaptionProperty property.
        /// </summary>
        [DisplayName("Message Box Caption")]
        [Description("specify caption of the message box")]
        [Category("Double Range Control")]
        public string MessageCaption
        {
            get
            {
                return (string)GetValue(MessageCaptionProperty);
            }
            set
            {
                SetValue(MessageCaptionProperty, value);
            }
        }

        /// <summary>
        ///  Gets or Sets ErrorStyle property.
        /// </summary>
        [DisplayName("Error Style")]
        [Description("Initializes the error style(icon style/popup style/both)")]
        [Category("Double Range Control")]
        public ErrorStyle ErrorStyle
        {
            get
            {
                return (ErrorStyle)GetValue(ErrorStyleProperty);
            }
            set
            {
                SetValue(ErrorStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets or Sets the value of the MaxNumberOfRanges.  
        /// </summary>
        [DisplayName("Maximum Ranges")]
        [Description("Maximum number of ranges allowed")]
        [Category("Double Range Control")]
        public int MaxNumberOfRanges
        {
            get
            {
                return (int)GetValue(MaxNumberOfRangesProperty);
            }
            set
            {
                SetValue(MaxNumberOfRangesProperty, value);
            }
        }

        /// <summary>
        /// makes sure that max number of allowed ranges is always positive number
        /// </summary>
        private static void MaxNumberOfRangesCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Zero, negative or non-int values are ignored, so the previous limit stays in effect
            // (100 by default).
            if (e.NewValue != null && e.NewValue is int && (int)e.NewValue > 0)
            {
                var control = d as DoubleRangeControl;
                if (control != null)
                {
                    control._maxNumberOfRanges = (int) e.NewValue;
                }
            }
        }

        /// <summary>
        /// Gets or Sets the value of the ZeroRangesValid.  
        /// </summary>
        [DisplayName("Zero Ranges Allowed")]
        [Description("True if zero ranges allowed")]
        [Category("Double Range Control")]
        public bool ZeroRangesValid
        {
            get
            {
                return (bool)GetValue(ZeroRangesValidProperty);
            }
            set
            {
                SetValue(ZeroRangesValidProperty, value);
            }
        }

        /// <summary>
        /// Gets or Sets the value of the ShowStarRange.  
        /// </summary>
        [DisplayName("Show Star Range")]
        [Description("True if Star Range allowed")]
        [Category("Double Range Control")]
        public bool ShowStarRange
        {
            get
            {
                return (bool)GetValue(ShowStarRangeProperty);
            }
            set
            {
                SetValue(ShowStarRangeProperty, value);
            }
        }

        /// <summary>
        /// GetFormatedStringFromDoubleValue
        /// </summary>
        private static string GetFormatedStringFromDoubleValue(double doubleValue, string formatString)
        {
            return doubleValue.ToString(formatString, CultureInfo.CurrentCulture.NumberFormat);
        }

        /// <summary>
        /// Converts a Formatted string to its double representation.
        /// </summary>
        /// <param name="formatedString">The formated data string.</param>
        /// <param name="isMin">Determines if the string formatted is Min</param>
        /// <returns>The double representation of the formated data string.</returns>
        private static double GetDoubleFromFormatedString(string formatedString, bool isMin)
        {
            try
            {
                return Convert.ToDouble(formatedString, CultureInfo.CurrentCulture.NumberFormat);
            }
            catch (OverflowException)
            {
                // A value too large for a double is clamped to the lowest or highest double,
                // depending on which bound is being converted.
                return isMin ? double.MinValue : double.MaxValue;
            }
        }

        /// <summary>
        /// Sets dependency properties and sets controller.
        /// </summary>
        /// <param name="controller">data controller.</param> 
        public void Initialize(DataRangeController<double> controller)
        {
            // A null controller leaves both the stored value and the text empty.
            _value = controller != null ? GetFormatString(controller) : string.Empty;
            _rangeController = controller;
            Text = GetFormatString(controller);
        }

        /// <summary>
        /// Sets dependency properties from DoubleRangeControlData and sets controller.Returns false if DoubleRangeControlData is null
        /// </summary>
        /// <param name="dblRangeControlData">double range control data.</param>
        public bool Initialize(DoubleRangeControlData dblRangeControlData)
        {
            bool returnvalue = false;
            // CleanData clears the min/max flags, so the Maximum and Minimum set below are checked
            // against each other fresh.
            CleanData();
            if (dblRangeControlData != null)
            {
                // Spaces are removed so that a format such as "F 2" is used as "F2".
                Format = dblRangeControlData.Format.Replace(" ", string.Empty);
                // Maximum is set before Minimum. Because the flags were just cleared, Maximum is
                // accepted as it is, and Minimum is then checked against the new Maximum.
                Maximum = dblRangeControlData.Maximum;
                Minimum = dblRangeControlData.Minimum;
                AutoFocus = dblRangeControlData.AutoFocus;
                ErrorStyle = dblRangeControlData.ErrorStyle;
                ZeroRangesValid = dblRangeControlData.ZeroRangesValid;
                // This runs after Format, Minimum and Maximum are in place, so the text is built
                // with the new settings.
                Initialize(dblRangeControlData.RangeController);
                AutoValidate = dblRangeControlData.AutoValidate;
                // This assigns the field directly, so the positive-only check in
                // MaxNumberOfRangesCallback does not apply here, and the dependency property keeps
                // its old value.
                _maxNumberOfRanges = dblRangeControlData.MaxNumberOfRanges;
                MessageCaption = !string.IsNullOrEmpty(dblRangeControlData.MessageCaption)
                    ? dblRangeControlData.MessageCaption
                    : ErrorStrings.DoubleRangeValueOutOfRange;
				// The result is true whenever data was given, whatever its contents.
				returnvalue = true;
            }
			return returnvalue;
        }

        /// <summary>
        /// Checks the validation for key (precision lock)
        /// </summary>
        /// <param name="key">key </param>
        /// <returns>true if the key is valid</returns>
        public bool ValidateKey (char key)
        {
            StringBuilder stringBuilder = new StringBuilder();
            // This builds the text as it would read after the keystroke, with the key replacing
            // the selected text. For example, Text "1.5-3" with SelectionStart 2 and
            // SelectionLength 1 and key '7' gives "1.7-3".
            stringBuilder.Append(Text.Remove(SelectionStart, SelectionLength));
            stringBuilder.Insert(SelectionStart, key);
            // The candidate text, the limits, the caret position and the precision lock together
            // decide whether the single key is accepted.
            return Validator.ValidateKeyForDoubleRange(key, stringBuilder.ToString(),Minimum,Maximum,_itemLengthInRange,_maxNumberOfRanges, SelectionStart, _precisionLock,Format);
        }

        /// <summary>
        /// Clean the control data
        /// </summary>
        private void CleanData()
        {
            // Setting the bounds to 0.0 can fire SetValues. The flags are reset afterwards, so
            // those calls leave nothing marked as set.
            Minimum = 0.0;
            Maximum = 0.0;
            _value = string.Empty;
            AutoValidate = false;
            Format = string.Empty;
            AutoFocus = false;
            _isMinSet = false;
            _isMaxSet = false;
            MessageCaption = string.Empty;
        }

        /// <summary>
        /// Loads Double Range Control Data Object
        /// </summary>
        /// <returns>Returns Double Range Control Data Object</returns>
        public DoubleRangeControlData LoadObject()
        {
            DoubleRangeControlData dblRangeControlData = new DoubleRangeControlData();
            DataRangeController<double> rangeController = new DataRangeController<double>();
            // With no stored text, the saved object holds an empty controller instead of trying to
            // parse an empty string.
            if (!string.IsNullOrEmpty(_value))
            {
                rangeController = new DataRangeController<double>(_value, Minimum, Maximum);
            }
            dblRangeControlData.RangeController = rangeController;
            // The saved format is the one actually in effect, which comes from the delegate when a
            // delegate is set.
            dblRangeControlData.Format = FormatToUse(rangeController);
            dblRangeControlData.Minimum = Minimum;
            dblRangeControlData.Maximum = Maximum;
            dblRangeControlData.AutoFocus = AutoFocus;
            dblRangeControlData.MessageCaption = MessageCaption;
            dblRangeControlData.AutoValidate = AutoValidate;
            dblRangeControlData.MaxNumberOfRanges = _maxNumberOfRanges;
            dblRangeControlData.ZeroRangesValid = ZeroRangesValid;
            dblRangeControlData.ErrorStyle = ErrorStyle;
            return dblRangeControlData;
        }

        /// <summary>
        /// Validates the value.
        /// </summary>
        /// <returns>true , if it is valid else returns false</returns>
       public bool Validate()
        {
            bool returnvalue = true;
            // The raw text is kept before it gets reformatted below. LoadObject and later Format
            // changes rebuild the ranges from this copy, not from the rounded display text.
            _value = Text;

            if (!string.IsNullOrEmpty(Text))
            {
               try
                {
                    DataRangeController<double> dataRangeController = new DataRangeController<double>(Text, Minimum, Maximum);
                    DataRange<double>[] ranges = dataRangeController.DataRanges();
                    // The range count is checked before the limits, so too many ranges is reported
                    // even if every range lies inside the limits.
                    if (ranges.Length > _maxNumberOfRanges)
                    {
                        _message = string.Format(_numberFormat, "Allowed number of Ranges is {0}", _maxNumberOfRanges);
                        returnvalue = false;
                    }
                    else
                    {
                        // Minimum and Maximum are rounded to the display precision and written
                        // back, so a value typed at the shown precision is compared against the
                        // same rounding. For example, with Format "F2", a Maximum of 9.999 becomes
                        // 10.00, which is 10. If the formatted text overflows a double, the bound
                        // becomes double.MinValue or double.MaxValue.
                        Minimum = GetDoubleFromFormatedString(GetFormatedStringFromDoubleValue(Minimum, Format), true);
                        Maximum = GetDoubleFromFormatedString(GetFormatedStringFromDoubleValue(Maximum, Format), false);
                        foreach (DataRange<double> range in ranges)
                        {
                            // Both ends of every range must lie within [Minimum, Maximum], and the
                            // bounds count as inside.
                            if (!(range.MinValue >= Minimum && range.MinValue <= Maximum && range.MaxValue >= Minimum && range.MaxValue <= Maximum))
                            {
                                returnvalue = false;
                                break;
                            }
                        }
                        if (!returnvalue)
                        {
                            _message = ReturnTooltipMessage();
                        }
                        // The text is reformatted even when a range is out of bounds, so the user
                        // sees the normalized values next to the error.
                        Text = GetFormatString(dataRangeController);
                        if (ShowStarRange)
                        {
                            // With ShowStarRange set, an entry of just "*" is shown again as typed
                            // instead of its formatted form.
                            if (string.Equals(_value, "*"))
                            {
                            Text = _value;
                            }
                        }
                    }
                }
                catch (ArgumentOutOfRangeException)
                {
                    _message = "Invalid Range";
                    returnvalue = false;
                }
                catch (OverflowException)
                {
                    _message = "Invalid Range";
                    returnvalue = false;
                }
                catch (InvalidCastException)
                {
                    _message = "Not a valid number";
                    returnvalue = false;
                }
                catch (InvalidOperationException)
                {
                    _message = "Invalid operation exception";
                    returnvalue = false;
                }
                catch (FormatException)
                {
                    _message = "Invalid Format";
                    returnvalue = false;
                }
            }
            else if (!ZeroRangesValid)
            {
                _message = "Enter the value";
            }

            return returnvalue;
        }

        /// <summary>
        /// Validates the Format of data.
        /// </summary>
        /// <returns>true , if it is valid else returns false</returns>
        public bool FormatValidation()
        {
            bool returnValue = false;
            try
            {
                if (!string.IsNullOrEmpty(Text))
                {
                    // On success, the raw text is stored even when no format is applied.
                    _value = Text;

                    DataRangeController<double> dataRangeController = new DataRangeController<double>(_value, Minimum, Maximum);
                    // Without a format the text stays exactly as typed, but it must still parse
                    // for the result to be true.
                    if (!string.IsNullOrEmpty(Format))
                    {
                        Text = GetFormatString(dataRangeController);
                    }
                    returnValue = true;
                }
            }
            catch (InvalidCastException)
            {
                returnValue = false;
            }
            catch (ArgumentOutOfRangeException)
            {
                returnValue = false;
            }
            catch (InvalidOperationException)
            {
                returnValue = false;
            }
            catch (OverflowException)
            {
                returnValue = false;
            }
            catch (FormatException)
            {
                returnValue = false;
            }
            return returnValue;
        }

        /// <summary>
        /// returns the maxrange string
        /// </summary>
        /// <returns></returns>
        private string ReturnTooltipMessage()
        {
            // For example, prefix "Range", bounds 0 and 10 with Format "F2" and no suffix give
            // "Range [0.00 to 10.00]". A suffix is added after a comma inside the brackets.
            string format = FormatToUse(_rangeController);
            string max = Maximum.ToString(format, _numberFormat);
            string min = Minimum.ToString(format, _numberFormat);

            string toolTipString;

            if (!string.IsNullOrEmpty(TooltipMessageSuffix))
            {
                toolTipString = string.Format(_numberFormat, "{0} [{1} to {2}, {3}]", TooltipMessagePrefix, min, max, TooltipMessageSuffix);
            }
            else
            {
                toolTipString = string.Format(_numberFormat, "{0} [{1} to {2}]", TooltipMessagePrefix, min, max);
            }

            return toolTipString;
        }

        /// <summary>
        /// returns the format string for range 
        /// </summary>
        /// <param name="rangeController"></param>
        /// <returns></returns>
        public string GetFormatString(DataRangeController<double> rangeController)
        {
            string textSource = string.Empty;

            try
            {
                if (rangeController != null)
                {
                    string format = FormatToUse(rangeController);
                    DataRange<double>[] ranges = rangeController.DataRanges();
                    StringBuilder stringBuilder = new StringBuilder();
                    foreach (DataRange<double> range in ranges)
                    {
                        // A range whose ends are equal is written as one value. For example, 5 to
                        // 5 with F2 becomes "5.00", not "5.00-5.00".
                        if (Math.Abs(range.MinValue - range.MaxValue) < double.Epsilon)
                        {
                            stringBuilder.Append(range.MinValue.ToString(format, _numberFormat));
                            stringBuilder.Append(_delimiter);
                        }
                        else
                        {
                            stringBuilder.Append(range.MinValue.ToString(format, _numberFormat));
                            stringBuilder.Append(_separator);
                            stringBuilder.Append(range.MaxValue.ToString(format, _numberFormat));
                            stringBuilder.Append(_delimiter);
                        }
                    }
                    // Each entry ends with a delimiter, so the last character is dropped. This
                    // does nothing when there are no ranges.
                    if (stringBuilder.Length > 0)
                    {
                        stringBuilder.Remove(stringBuilder.Length - 1, 1);
                    }
                    textSource = stringBuilder.ToString();
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                _message = "Invalid Range";
                textSource = Text;
            }
            catch (OverflowException)
            {
                _message = "Invalid Range";
                textSource = Text;
            }
            catch (InvalidCastException)
            {
                _message = "Not a valid number";
                textSource = Text;
            }
            catch (InvalidOperationException)
            {
                _message = "Invalid operation exception";
                textSource = Text;
            }
            catch (FormatException)
            {
                _message = "Invalid Format";
                textSource = Text;
            }
            return textSource;
        }

        /// <summary>
        /// sets the error message
        /// </summary>
        /// <param name="msg"></param>
        public void ShowErrorMsg(string msg)
        {
            string errorMessage;
            if (string.IsNullOrEmpty(MessageBoxMessage))
            {
                // The given reason is shown. Without one, the default message shows the bounds in
                // the current culture's default double format, not in Format.
                errorMessage = string.IsNullOrEmpty(msg) ? string.Format("Enter a value between {0} and {1}", Minimum, Maximum) : msg;
            }
            else
            {            
                errorMessage = MessageBoxMessage;
            }            

            // IconStyle, or any other value, shows no dialog from this method.
            switch (ErrorStyle)
            {
                case ErrorStyle.PopupStyle:
                    MessageBox.Show(string.Format(CultureInfo.CurrentCulture, errorMessage), "Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    break;
                case ErrorStyle.Both:
                    MessageBox.Show(string.Format(CultureInfo.CurrentCulture, errorMessage), "Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    break;
            }
        }

        /// <summary>
        /// excecutes on OnLeave action and checks validation
        /// </summary>
        private bool OnLeaveAction()
        {
            bool returnValue = true;

            if (!string.IsNullOrEmpty(Text))
            {
                if (AutoValidate && !Validate())
                {
                    returnValue = false;
                    ShowErrorMsg(_message);
                    if (AutoFocus)
                    {
                        SelectAll();
                    }
                }
            }
            else if (!ZeroRangesValid)
            {
                returnValue = false;
                ShowErrorMsg("Enter the value");
                if (AutoFocus)
                {
                    SelectAll();
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Example: If a new keyboard focus is being applied, this event occurs before the GotKeyboardFocus event has been raised.
        /// </summary>
        protected override void OnPreviewLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
          
            // A Button whose Tag converts to true lets focus leave without any validation. A Tag
            // of "True" or true counts, and a Tag of null or "False" does not.
            if (e.NewFocus is Button button && button.Tag != null && Convert.ToBoolean(button.Tag))
            {
                return;
            }
            // When leaving fails, the focus change is cancelled and this control keeps the
            // keyboard focus so the user can correct the entry.
            if (!OnLeaveAction())
            {
              var originalSource = e.OriginalSource as IInputElement;
              if (originalSource != null)
              {
                // This is queued at Input priority so it runs after the focus change now in
                // progress has finished. Focusing the original source directly here would be
                // overridden by that pending change.
                Dispatcher.BeginInvoke(DispatcherPriority.Input, new ThreadStart(() => originalSource.Focus()));
              }
                Focus();        
                // Marking the event handled is what cancels the loss of focus. Without it, focus
                // would still move to the new element even though the value is invalid.
                e.Handled = true;
            }
        }

        /// <summary>
        /// only called for non char,non digit,system command.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
       
        }

        /// <summary>
        /// checks validation on OnPreviewTextInput
        /// sets e.Handled true or false
        /// </summary>
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            base.OnPreviewTextInput(e);
            // Only the first character of the composed text is checked. Setting Handled to true
            // stops the character from reaching the text box.
            e.Handled = ValidateKey(e.Text.ToCharArray()[0]) ? false : true;
        }

        /// <summary>
        /// Gets or sets delegate used to determine the format for the range that 
        /// is in currently set
        /// </summary>
        public DoubleRangeFormat DoubleRangeFormatDelegate
        {
            get { return _doubleRangeFormatDelegate; }
            set { _doubleRangeFormatDelegate = value; }
        }

        /// <summary>
        /// Determines the formatting string to use with this range, uses the delegate
        /// if set, otherwise, the Format property.
        /// </summary>
        /// <param name="range"></param>
        /// <returns></returns>
        private string FormatToUse(DataRangeController<double> range)
       {
            // When a delegate is set, it takes precedence over Format for display, tooltips and
            // saving.
            if (_doubleRangeFormatDelegate == null)
            {
                return Format;
            }
            return _doubleRangeFormatDelegate(range);
        }

        /// <summary>
        /// Set or gets the length of item Ex:-Scan in case of scan range
        /// </summary>
        public int ItemLengthInRange
        {
            get { return _itemLengthInRange; }
            set
            {
                // Zero and negative values are ignored, and the previous length is kept.
                if (value > 0)
                {
                    _itemLengthInRange = value;
                }
            }
        }

        /// <summary>
        /// Set or gets the PrecisionLock Property 
        /// </summary>
        public bool PrecisionLock
        {
            get { return _precisionLock; }
            set { _precisionLock = value; }
        }
    }

    /// <summary>
    /// Data object with properties to be set by the user to initialize double control
    /// </summary>
    internal class DoubleRangeControlData : ICloneable
    {
        private bool _autoFocus;
        private bool _autoValidate;
        private string _format;
        private DataRangeController<double> _rangeController;
        private double _minimum;
        private double _maximum;        
        private ErrorStyle _errorStyle;
        private string _messageCaption;
        private bool _zeroRangesValid;
        private int _maxNumberOfRanges;


        /// <summary>
        /// Default constructor
        /// </summary>
        public DoubleRangeControlData()
        {
            _autoValidate = true;
            _errorStyle = ErrorStyle.IconStyle;
            _format = "F2";
            // Together with the default Minimum of 0, data objects start with the bounds [0,
            // 1000000].
            _maximum = 1000000;
            _maxNumberOfRanges = 100;
            _messageCaption = string.Empty;
            _rangeController = new DataRangeController<double>();
            _zeroRangesValid = true;
        }
        /// <summary>
        /// Set or gets the value of Data Ranges.
        /// </summary>
        public DataRangeController<double> RangeController
        {
            get { return _rangeController; }
            set { _rangeController = value; }
        }

        /// <summary>
        /// Set or gets the error style.
        /// </summary>
        public ErrorStyle ErrorStyle
        {
            get { return _errorStyle; }
            set { _errorStyle = value; }
        }
        
        /// <summary>
        /// Gets or sets autoValidateProperty
        /// </summary>
        public bool AutoValidate
        {
            get { return _autoValidate; }
            set { _autoValidate = value; }
        }

        /// <summary>
        /// Set or gets the format for double.
        /// </summary>
        public string Format
        {
            get { return _format; }
            set { _format = value; }
        }
        /// <summary>
        /// Gets or sets min thershold value.
        /// </summary>
        public double Minimum
        {
            get { return _minimum; }
            set { _minimum = value; }
        }
        /// <summary>
        /// Gets or sets max thershold value.
        /// </summary>
        public double Maximum
        {
            get { return _maximum; }
            set { _maximum = value; }
        }

        /// <summary>
        /// Gets or sets the value of the MessageCaption.  
        /// </summary>
        public string MessageCaption
        {
            get { return _messageCaption; }
            set { _messageCaption = value; }
        }

        /// <summary>
        /// Gets or sets the value of the MaxNumberOfRanges.  
        /// </summary>
        public int MaxNumberOfRanges
        {
            get { return _maxNumberOfRanges; }
            set { _maxNumberOfRanges = value; }
        }

        /// <summary>
        /// Gets or sets the value of the ZeroRangesValid.  
        /// </summary>
        public bool ZeroRangesValid
        {
            get { return _zeroRangesValid; }
            set { _zeroRangesValid = value; }
        }

        /// <summary>
        /// Gets or Sets AutoFocusProperty property.
        /// </summary>
        public bool AutoFocus
        {
            get { return _autoFocus; }
            set { _autoFocus = value; }
        }


        public object Clone()
        {
            // This is a shallow copy. The clone and the original share the same RangeController
            // instance.
            return this.MemberwiseClone();
        }
    }
}
